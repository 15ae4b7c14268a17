// Stand-in for the device's mailer plug-in: hands invitation and inquiry messages to the device's message composers
// (SMS, e-mail, LINE) through their URL schemes. A device's address book picker reports picked addresses and send
// results to the object named in InitalizeAddressMgr (AddInviteListAddress, FinishSMSResult, FinishMailResult, ...);
// this machine has no such picker, so none is shown and none reports, and it has no mail account, so a mail is not
// sent and the object hears FinishMailResult with a failure.
using System;
using UnityEngine;

public static class FriendInvitationMessage
{
	private const string RESULT_SUCCESS = "success";
	private const string RESULT_FAILED = "failed";

	private static string receiver;

	/// <summary>
	/// The result text that a finished send reports.
	/// </summary>
	public static string ResultSuccess()
	{
		return RESULT_SUCCESS;
	}

	public static void InitalizeAddressMgr(string receiver)
	{
		FriendInvitationMessage.receiver = receiver;
	}

	public static void ReleaseAddressBook()
	{
		receiver = null;
	}

	public static void SelectSMSAddress()
	{
	}

	public static void SelectMailAddress()
	{
	}

	/// <summary>
	/// Picked addresses are kept by the screen that receives them; the picker keeps none.
	/// </summary>
	public static void DeleteIndex(string address)
	{
	}

	public static void InvitationMessageSMS(string message)
	{
		SMSEditorService(message);
	}

	public static void InvitationMessageMail(string message)
	{
		EMAILEditorService(message);
	}

	public static void SMSEditorService(string message)
	{
		Application.OpenURL("sms:?body=" + Uri.EscapeDataString(message));
	}

	public static void EMAILEditorService(string message)
	{
		Application.OpenURL("mailto:?body=" + Uri.EscapeDataString(message));
		FinishMail();
	}

	public static void InvitationMessageLINE(string message)
	{
		Application.OpenURL("line://msg/text/" + Uri.EscapeDataString(message));
	}

	public static void InvitationAppointMessageToAppointAddressMail(string to, string body)
	{
		Application.OpenURL("mailto:" + to + "?body=" + Uri.EscapeDataString(body));
		FinishMail();
	}

	/// <summary>
	/// With no mail account the mail is not sent; the receiver hears so.
	/// </summary>
	private static void FinishMail()
	{
		GameObject target = receiver != null ? GameObject.Find(receiver) : null;
		if (target != null)
		{
			target.SendMessage("FinishMailResult", RESULT_FAILED, SendMessageOptions.DontRequireReceiver);
		}
	}
}
