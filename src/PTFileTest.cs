using UnityEngine;
using System.IO;
using System.Text;

/// <summary>
/// Inspector harness. Choose testCase and tick RunTest to round-trip fileContent through PTFile and
/// show the decoded text and the file path.
/// </summary>
public class PTFileTest : MonoBehaviour {

	public TestCases testCase;
	public bool RunTest;
	// test files variables
	public string fileName = "Testing";
	public string fileContent = "Testing\n123456\nhelloworld";
	public string DecodedContent = "NOT SET";
	public string FileLocation = "NOT SET";
	
	public enum TestCases
	{
		FileSaveAndLoadAsBytes,
		FileSaveAndLoadAsString,
		FileSaveAndLoadAsMemoryStream,
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		if(RunTest == true)
		{		
			// Cleared so that each tick runs exactly one test.
			RunTest = false;
			switch(testCase)
			{
			case TestCases.FileSaveAndLoadAsBytes:
				FileSaveAndLoadAsBytes();
				break;
			case TestCases.FileSaveAndLoadAsString:
				FileSaveAndLoadAsString();
				break;
			case TestCases.FileSaveAndLoadAsMemoryStream:
				FileSaveAndLoadAsMemoryStream();
				break;
			}
		}
	}
	
	private void FileSaveAndLoadAsBytes()
	{
		// write the file given file name and content as bytes
		byte[] bytes = PTFile.GetBytes(fileContent);
		PTFile.Save (fileName, bytes);
		FileLocation = PTFile.GetSavePath(fileName);
		
		// decode the file, load specifying the bytes data type
		byte[] decodedBytes = PTFile.Load(fileName);
		if(decodedBytes != null)
		{
			// GetString only reverses GetBytes; bytes written in another encoding would not decode
			// correctly.
			DecodedContent = PTFile.GetString(decodedBytes);
		}
		else
		{
			DecodedContent = "NULL";
		}
	}

	private void FileSaveAndLoadAsString()
	{
		// write the file this time as a string
		PTFile.Save(fileName, fileContent);
		FileLocation = PTFile.GetSavePath(fileName);
		
		// load specifying string this time
		DecodedContent = PTFile.LoadString(fileName);
	}
	
	private void FileSaveAndLoadAsMemoryStream()
	{		
		// write the file with the memory stream method this time
		MemoryStream saveMemoryStream = GenerateStreamFromString(fileContent);
		// These bytes are UTF-8 from StreamWriter, so they are read back with a StreamReader
		// rather than GetString.
		PTFile.Save(fileName, saveMemoryStream);
		FileLocation = PTFile.GetSavePath(fileName);
		
		// load the file down through a memory stream object, note to read properly if initially
		// loaded through a string reader do as shown in the example for reading data
		MemoryStream loadMemoryStream = PTFile.LoadFileToMemoryStream(fileName);
		// LoadFileToMemoryStream has already set Position to 0.
		loadMemoryStream.Position = 0;
		StreamReader sr = new StreamReader(loadMemoryStream);
		// this will only read the first line
		DecodedContent = sr.ReadLine();
	}
	
	// just used by the testing code to write out some data
	private MemoryStream GenerateStreamFromString(string s)
    {	
		// sample code used to write a file using a memory stream object, note when
		// using this code necessary to use Flush and Position = 0; to write it fully and
		// position the stream for reading (write) respectively.
        MemoryStream stream = new MemoryStream();
        // StreamWriter defaults to UTF-8. Flush is needed for the bytes to reach the stream, and
        // Save uses ToArray, which ignores Position.
        StreamWriter writer = new StreamWriter(stream);
        writer.Write(s);
        writer.Flush();
        stream.Position = 0;
        return stream;
    }
}
