using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using UnityEngine;

[System.Serializable]
public class PlayerSave_Base
{
	private const int keySize = 32;
	private const int ivSize = 16;
	
	// == PROPERTIES ==
	public string name { get; private set; }
	public string version { get; protected set; }
	
	
	
	// == INITIALIZATION ==
	/// <summary>
	/// Initializes a new instance of the <see cref="PlayerSave_Base"/> class.
	/// </summary>
	public PlayerSave_Base ()
	{
		this.name = "Data";
		this.version = "beta";
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PlayerSave_Base"/> class.
	/// </summary>
	/// <param name="ps">Ps.</param>
	public PlayerSave_Base (PlayerSave_Base ps)
	{
		this.name = ps.name;
		this.version = ps.version;
	}
	
	/// <summary>
	/// Initializes the player save object.
	/// </summary>
	public virtual bool Initialize () { return true; }
	
	/// <summary>
	/// Resets the save game.
	/// </summary>
	public virtual void Reset() {}
		
	/// <summary>
	/// Converts the player save object to the latest version.
	/// </summary>
	public virtual PlayerSave ConvertToPlayerSave ()
	{
		return (new PlayerSave_Ananas (this)).ConvertToPlayerSave ();
	}
	
	
	
	// == HANDLING ==
	/// <summary>
	/// Save the current game and then set it as active.
	/// </summary>
	public void Save (bool initialize = true)
	{
		bool isInitialized = true;
		
		if (initialize)
			isInitialized = this.Initialize ();
		
		PlayerSave.CreateSaveDir ();
		
		if (!isInitialized)
		{
			Debug.Log ("Possible problem with save game. Will create copy of the old one...");
			PlayerSave.CreateSaveFileCopy (this.version, this.name);
		}
		
		
		// Finally save the stuff.
		try
		{
			BinaryFormatter bf = new BinaryFormatter ();
			string filePath = PlayerSave.GetSavePath(this.version, this.name);
				
			// Create a Memory stream Obj.
			MemoryStream memoryStream = new MemoryStream();
			
			// Serialize
			bf.Serialize (memoryStream, this);
			
			// Encryption
			string data = Encrypt (System.Convert.ToBase64String(memoryStream.ToArray ()));
			
			// Write everything to the file
			File.WriteAllText (filePath, data);
		}
		catch (System.Exception ex)
		{
			Debug.Log ("Can't save player data! " + ex.GetType () + ": " + ex.Message);
		}
	}
	
	
	
	/// <summary>
	/// Encrypts the specified plaintext.
	/// </summary>
	/// <param name="plainText">Plaintext.</param>
	/// <see href="https://stackoverflow.com/questions/165808/simple-two-way-encryption-for-c-sharp" />
	public static string Encrypt (string plainText)
	{
		var aes = Rijndael.Create();
		
		byte[] returnArray;
		
		using (var memoryStream = new MemoryStream())
		{
			using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(aes.Key, aes.IV), CryptoStreamMode.Write))
			{
				using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
				{
					streamWriter.Write(plainText);
				}

				returnArray = memoryStream.ToArray();
			}
		}
		
		// Now return a combined array from key + IV + encrypted data.
		byte[] encryptedData = new byte[aes.Key.Length + aes.IV.Length + returnArray.Length];
		
		int offset = 0;
		for (int i = 0; i < aes.Key.Length; i++)
		{
			encryptedData[offset] = aes.Key[i];
			offset++;
		}
		
		for (int i = 0; i < aes.IV.Length; i++)
		{
			encryptedData[offset] = aes.IV[i];
			offset++;
		}
		
		for (int i = 0; i < returnArray.Length; i++)
		{
			encryptedData[offset] = returnArray[i];
			offset++;
		}
			
		return System.Convert.ToBase64String(encryptedData);
	}
	
	/// <summary>
	/// Decrypt the specified encrypted text.
	/// </summary>
	/// <param name="encrypted">Encrypted.</param>
	/// <see href="https://stackoverflow.com/questions/165808/simple-two-way-encryption-for-c-sharp" />
	public static string Decrypt (string encrypted)
	{
		string result = "";
		
		// First of all, breakdown the encrypted message.
		byte[] encryptedData = System.Convert.FromBase64String(encrypted);
		byte[] key = new byte[keySize];
		byte[] iv = new byte[ivSize];
		byte[] encryptedValue = new byte[encryptedData.Length - keySize - ivSize];
		for (int i = 0; i < encryptedData.Length; i++)
		{
			if (i < keySize)
				key[i] = encryptedData[i];
			
			else if (i < keySize + ivSize)
				iv[i - keySize] = encryptedData[i];
			
			else
				encryptedValue[i - keySize - ivSize] = encryptedData[i];
		}
		
		using (Rijndael aes = Rijndael.Create())
		{
			aes.Key = key;
			aes.IV = iv;
			ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

			using (var memoryStream = new MemoryStream(encryptedValue))
			{
				using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
				{
					using (StreamReader streamReader = new StreamReader(cryptoStream))
					{
						result = streamReader.ReadToEnd();
					}
				}
			}
		}
		
		return result;
	}
}
