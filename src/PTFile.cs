using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Files under persistentDataPath are laid out as an 8-byte IV, then a 16-byte MD5 of the
/// plaintext, then DES ciphertext. The previous copy is kept as "&lt;name&gt;.backup" for load
/// fallback.
/// </summary>
public class PTFile
{
    private static string s_LogPrefix = "PTFile";

    public static void Log(string strString = "")
    {
        Debug.Log(strString);
    }
	
	public static string s_keyGenText = "KEY_HERE";
	
	private static int s_cryptoIVSize = 8;
	private static int s_MD5HashSize = 16;

    /// <summary>
    /// The path is relative to persistentDataPath, e.g. "Testing" becomes
    /// "&lt;persistentDataPath&gt;/Testing".
    /// </summary>
    public static string GetSavePath(string path)
    {
        string fullPath = Application.persistentDataPath + "/" + path;
        return fullPath;
    }

    public static void Save(string fileName, string data)
    {
        Save(fileName, GetBytes(data));
    }

	public static void Save(string fileName, MemoryStream data)
	{
		Save (fileName, data.ToArray());
	}

	//! Save, note this will overwrite the file and turn it into the passed in data
	/*!
		\param fileName - full path and filename to file to write
		\param data - data to write to the file
		\sa Load
	*/
    public static void Save(string fileName, byte[] data)
    {
        // The current file is moved to .backup before the new one is written, so a failed write
        // still leaves the last good copy for LoadInternal.
        string fullPath = GetSavePath(fileName);
        string backupPath = fullPath + ".backup";

        FileInfo fileInfo = new FileInfo(fullPath);

        // Backup the file
        if (fileInfo.Exists)
        {
            FileInfo backupFileInfo = new FileInfo(backupPath);
            // An older backup is deleted first because FileInfo.MoveTo throws when the target
            // already exists.
            if (backupFileInfo.Exists)
            {
                backupFileInfo.Delete();
            }
            fileInfo.MoveTo(backupPath);
            fileInfo = new FileInfo(fullPath);
        }

		// create a new init vector - must be different for each file
		System.Security.Cryptography.RandomNumberGenerator cryptoIVGen = System.Security.Cryptography.RandomNumberGenerator.Create();
		// The IV is 8 bytes, the DES block size, and AttemptLoad reads back exactly s_cryptoIVSize
		// bytes.
		byte[] cryptoIV = new byte[s_cryptoIVSize];
		cryptoIVGen.GetBytes(cryptoIV);
		
		// generate crypto transform
		System.Security.Cryptography.DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		// the key length must be 8 bytes - see msdn documentation:
		//  http://msdn.microsoft.com/en-us/library/system.security.cryptography.descryptoserviceprovider.key(v=vs.110).aspx
		des.Key = System.Text.Encoding.ASCII.GetBytes(s_keyGenText);
		des.IV = cryptoIV;
		System.Security.Cryptography.ICryptoTransform encryptor = des.CreateEncryptor(); 
		
        // With null data the old file has already become the backup and no new file is created, so
        // the next load falls back to the backup.
        if (data != null)
        {
            using (FileStream stream = File.Create(fullPath))
            {
				stream.Write(cryptoIV, 0, cryptoIV.Length);
				
				// generate md5 hash			
				MD5 md5Hash = MD5.Create();
				// The hash covers the plaintext, so AttemptLoad can only check it after
				// decrypting.
				byte[] hash = md5Hash.ComputeHash(data);
                DebugUtil.Assert(hash.Length == s_MD5HashSize);
				stream.Write(hash, 0, s_MD5HashSize);
				
				using (System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(stream, encryptor, CryptoStreamMode.Write))
				{
					// write the encrypted data
					cryptoStream.Write(data, 0, data.Length);
					// FlushFinalBlock writes the padded last block; without it the tail of the
					// data is lost.
					cryptoStream.FlushFinalBlock();
					stream.Flush();
				}
				
                Log("Wrote '" + fileName + "', " + data.Length + " bytes");
            }
        }
    }

    /// <summary>
    /// Returns null when neither the file nor its backup loads.
    /// </summary>
    public static string LoadString(string fileName)
    {
        MemoryStream memoryStream = LoadInternal(fileName);
        if (memoryStream != null)
        {
            return GetString(memoryStream.ToArray());
        }
        return null;
    }

    public static byte[] Load(string fileName)
    {
        MemoryStream memoryStream = LoadInternal(fileName);
        if (memoryStream != null)
        {
            return memoryStream.ToArray();
        }
        return null;
    }

    public static MemoryStream LoadFileToMemoryStream(string fileName)
    {
        MemoryStream memoryStream = LoadInternal(fileName);
		// Rewound because the stream comes back positioned at its end after being filled.
		if(memoryStream != null)
			memoryStream.Position = 0;
		return memoryStream;
    }

	//! Loads decrypted raw data from file into a memorystream
	/*
		\param fileName - full path to the file to load
		\returns 
	*/
    private static MemoryStream LoadInternal(string fileName)
    {
		// Load from the primary file, falling back to the backup
        string path = GetSavePath(fileName);
        // Any failure on the primary file (missing, short header, hash mismatch or exception)
        // leads to a backup attempt.
        MemoryStream data = AttemptLoad(path);

        if (data == null)
        {
            // Fallback to backup file
            string backupPath = path + ".backup";
            data = AttemptLoad(backupPath);
        }

        return data;
    }

	//! Loads and checks the file sent in, uses its constants to load the file
	/*!
		\par fileNameWithFullPath - full path to the filename to load
	*/
    private static MemoryStream AttemptLoad(string fileNameWithFullPath)
    {
        FileInfo fileInfo = new FileInfo(fileNameWithFullPath);
        if (fileInfo.Exists)
        {
			try
			{
				byte[] data = null;
				
				using (FileStream stream = new FileStream(fileNameWithFullPath, FileMode.Open, FileAccess.Read))
				{
					// read in the initialisation vector
					byte[] cryptoIV = new byte[s_cryptoIVSize];
					// Files shorter than the IV or the hash are rejected before any decryption.
					if(stream.Read(cryptoIV, 0, s_cryptoIVSize) != s_cryptoIVSize)
					{
						Log ("Failed to read '" + fileNameWithFullPath + "', couldn't read crypto init vector");
						return null;
					}
					
					// read in hash
					byte[] fileMd5Hash = new byte[s_MD5HashSize];
					if(stream.Read(fileMd5Hash, 0, fileMd5Hash.Length) != s_MD5HashSize)
					{
						Log ("Failed to read '" + fileNameWithFullPath + "', couldn't read hash");
						return null;
					}
					
					// generate crypto transform
					System.Security.Cryptography.DESCryptoServiceProvider des = new DESCryptoServiceProvider();
					// the key length must be 8 bytes - see msdn documentation:
					//  http://msdn.microsoft.com/en-us/library/system.security.cryptography.descryptoserviceprovider.key(v=vs.110).aspx
					des.Key = System.Text.Encoding.ASCII.GetBytes(s_keyGenText);
					des.IV = cryptoIV;
					System.Security.Cryptography.ICryptoTransform decryptor = des.CreateDecryptor(); 
					
					System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(stream, decryptor, CryptoStreamMode.Read);
					try
					{
						// load in decrypted data into the memory stream in chunks
						MemoryStream dataStream = new MemoryStream();				
						byte[] readBuffer = new byte[2048];					
						int readCount = 0;
						while((readCount = cryptoStream.Read(readBuffer, 0, readBuffer.Length)) > 0)
						{
							dataStream.Write(readBuffer, 0, readCount);
						}
						
						// hash the loaded and decrypted data, to make sure all is well with the data
						MD5 md5Hash = MD5.Create();
						// GetBuffer returns the whole backing array, which can be longer than the
						// data, so the hash is bounded by Length.
						byte[] loadedMd5Hash = md5Hash.ComputeHash(dataStream.GetBuffer(), 0, (int)dataStream.Length);
						DebugUtil.Assert(loadedMd5Hash.Length == s_MD5HashSize);
						
						// verify hashes match - have to compare all the array elements manually
						for(int i = 0; i < s_MD5HashSize; i++)
						{
							if(loadedMd5Hash[i] != fileMd5Hash[i])
							{							
								Log ("Failed to load '" + fileNameWithFullPath + "', hash mismatch");
								// Null is returned so LoadInternal moves on to the backup.
								dataStream.Dispose();
								return null;
							}
						}
						
						// we now have the file loaded, for writing to pers storage, return a memory stream
						Log("Loaded '" + fileNameWithFullPath + "'," + dataStream.Length + " bytes, hash OK");
						return dataStream;
					}
					finally
					{
						if(cryptoStream != null)
						{
							cryptoStream.Dispose();
						}
					}
				}
			}
	        catch (Exception)
	        {
	            // Decryption and IO exceptions end up here and count as a failed load.
	            Log("Failed to open '" + fileNameWithFullPath + "', unexpected exception");
	        }
        }
        else
        {
            Log("Failed to open '" + fileNameWithFullPath + "', file not found");
        }
        return null;
    }


    /// <summary>
    /// Copies raw UTF-16 code units, two bytes per char, e.g. "ab" gives 4 bytes. GetString
    /// reverses this and expects an even byte count.
    /// </summary>
    public static byte[] GetBytes(string str)
    {
        byte[] bytes = new byte[str.Length * 2];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    public static string GetString(byte[] bytes)
    {
        char[] chars = new char[bytes.Length / 2];
        System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new string(chars);
    }
}
