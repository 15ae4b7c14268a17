/*
 * Stores one LocalSave object as encrypted JSON in a single file under
 * Application.persistentDataPath, and keeps a continue-window flag in PlayerPrefs. Writing
 * serializes with JsonFx, encrypts through Toolbox.CryptManager and overwrites the file as UTF-8;
 * reading reverses those steps. The instance registers itself in Toolbox during Start.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;
using JsonFx.Json;

public class SaveLoadManager : MonoBehaviour, IManager {
	private string saveDataLocation = "/";
	private string saveDataFileName = "SaveData.ibrk";
	
	void Start()
	{
		Toolbox.SaveLoadManager = this;
	}
	
	public bool IsContinueWindowOpend {
		get {
			return PlayerPrefs.GetInt("IsContinueWindowOpend", 0) != 0;
		}
		// The setter does not call PlayerPrefs.Save; the flag is persisted the next time
		// PlayerPrefs saves.
		set {
			PlayerPrefs.SetInt("IsContinueWindowOpend", value ? 1 : 0);
		}
	}	
	
	public bool IsExistsSaveData() {
		return File.Exists(Application.persistentDataPath + saveDataLocation + saveDataFileName);
	}
	
	public void RemoveSaveData() {
		if(IsExistsSaveData()) {
			File.Delete(Application.persistentDataPath + saveDataLocation + saveDataFileName);
		}
	}

	public void WriteSaveData (LocalSave obj) {
		string json = JsonWriter.Serialize(obj);
		string encryptedJson = Toolbox.CryptManager.EncryptAES256(json);

		StreamWriter streamWriter = new StreamWriter(Application.persistentDataPath + saveDataLocation + saveDataFileName, false, Encoding.GetEncoding("UTF-8"));
		    streamWriter.Write(encryptedJson);
		    streamWriter.Flush();
		    streamWriter.Close();
	}

	/// <summary>
	/// Returns null when the file is absent or is removed between the existence check and the open;
	/// any other exception reaches the caller.
	/// </summary>
	public LocalSave ReadSaveData () {
		try
		{
			if(!IsExistsSaveData()) {
				return null;
			} else {
				StreamReader streamReader = new StreamReader(Application.persistentDataPath + saveDataLocation + saveDataFileName, Encoding.GetEncoding("UTF-8"));
				string readObj = streamReader.ReadToEnd();
				streamReader.Close();
				
				string decryptedJson = Toolbox.CryptManager.DecryptAES256(readObj);
				return JsonReader.Deserialize<LocalSave>(decryptedJson);
			}
		}
		catch(FileNotFoundException)
		{
			
		}

		return null;
	}
}
