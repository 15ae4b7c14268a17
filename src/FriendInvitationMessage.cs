using System;
using UnityEngine;

/// <summary>
/// Hands invitation and inquiry messages to the device's message composers (SMS, e-mail, LINE)
/// through their URL schemes. A device's address book picker reports picked addresses and send
/// results to the object named in InitalizeAddressMgr (AddInviteListAddress, FinishSMSResult,
/// FinishMailResult, ...); where the device has no such picker, none is shown and none reports.
/// </summary>
public static class FriendInvitationMessage
{
	private const string RESULT_SUCCESS = "success";

	/// <summary>
	/// The result text that a finished send reports.
	/// </summary>
	public static string ResultSuccess()
	{
		return RESULT_SUCCESS;
	}

	public static void InitalizeAddressMgr(string receiver)
	{
	}

	public static void ReleaseAddressBook()
	{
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
	}

	public static void InvitationMessageLINE(string message)
	{
		Application.OpenURL("line://msg/text/" + Uri.EscapeDataString(message));
	}

	public static void InvitationAppointMessageToAppointAddressMail(string to, string body)
	{
		Application.OpenURL("mailto:" + to + "?body=" + Uri.EscapeDataString(body));
	}
}
