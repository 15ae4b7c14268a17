/*
 * Encrypts and decrypts strings with a fixed Rijndael key and IV. Text is UTF-8 encoded, encrypted
 * in CBC mode with PKCS7 padding, then Base64 encoded; DecryptAES256 reverses those steps. Each
 * call builds its own cipher object, and Start publishes the instance as Toolbox.CryptManager.
 */
using UnityEngine;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class CryptManager : MonoBehaviour, IManager
{
	// AES共通鍵
	private string sKy = "REPLACE_WITH_32_BYTE_AES_KEY____";
	// AES初期化ベクトル
	private string sIV = "REPLACE_WITH_32_BYTE_AES_IV_____";

	// Use this for initialization
	void Start ()
	{
		Toolbox.CryptManager = this;
	}

	// 文字列をAES256で暗号化する(文字エンコードはUTF-8)
	public string EncryptAES256(string prm_text_to_encrypt){
		
		// 暗号化対象文字列を引数から取得
		string sourceString = prm_text_to_encrypt;
		
		// 暗号化オブジェクトを生成
		RijndaelManaged aes = new RijndaelManaged();
		aes.Padding = PaddingMode.PKCS7;
		aes.Mode = CipherMode.CBC;
		aes.KeySize = 256;
		// A 256-bit block makes the output grow in 32-byte steps: a 5-byte input pads to 32 bytes,
		// which Base64 turns into 44 characters.
		aes.BlockSize = 256;
		
		byte [] src, dest;
		
		// AES共通鍵（バイト配列に変換）
		byte [] key = new byte[0];
		// AES初期化ベクトル（バイト配列に変換）
		byte [] iv = new byte[0];
		
		key = Encoding.UTF8.GetBytes(sKy);
		iv  = Encoding.UTF8.GetBytes(sIV);
		
		// 暗号化オブジェクト作成
		ICryptoTransform encryptor = aes.CreateEncryptor(key, iv);
		
		// メモリストリーム作成（暗号化結果の格納先）
		MemoryStream encryptedStream = new MemoryStream();
		
		// 暗号ストリーム作成
		CryptoStream cs = new CryptoStream(encryptedStream, encryptor, CryptoStreamMode.Write);
		
		// 文字列をバイト配列に変換
		src = Encoding.UTF8.GetBytes(sourceString);
		// 暗号化書き込み
		cs.Write(src, 0, src.Length);
		
		// 暗号化終了
		cs.FlushFinalBlock();
		
		// メモリストリームをバイト配列に変換
		dest = encryptedStream.ToArray();
		
		// Base-64エンコードして戻す
		return Convert.ToBase64String(dest);
	}
	
	// 文字列をAES256で複合化する(文字エンコードはUTF-8)
	public string DecryptAES256(string prm_text_to_decrypt){
		
		// 復号対象文字列を引数から取得
		string sourceString = prm_text_to_decrypt;
		
		// 暗号化オブジェクトを生成
		RijndaelManaged aes = new RijndaelManaged();
		aes.Padding = PaddingMode.PKCS7;
		aes.Mode = CipherMode.CBC;
		aes.KeySize = 256;
		aes.BlockSize = 256;
		
		byte [] key = new byte[0];
		byte [] iv = new byte[0];
		
		key = Encoding.UTF8.GetBytes(sKy);
		iv  = Encoding.UTF8.GetBytes(sIV);
		
		// 復号化オブジェクト作成
		ICryptoTransform decryptor = aes.CreateDecryptor(key, iv);
		
		// Base-64 デコードする
		byte [] src = Convert.FromBase64String(sourceString);
		// 復号化した文字列格納
		byte [] dest = new byte[src.Length];
		
		// メモリストリーム作成
		MemoryStream encryptedStream = new MemoryStream(src);
		
		// 復号ストリーム作成
	CryptoStream cs = new CryptoStream(encryptedStream, decryptor, CryptoStreamMode.Read);
		
		// 復号化した文字列を取得
		int length = cs.Read(dest, 0, dest.Length);
		
		return Encoding.UTF8.GetString(dest, 0, length);
	}
}
