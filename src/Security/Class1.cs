/*
 * Reads and writes encrypted configuration, connection and license files, checks this machine
 * against a license, and offers general string encryption and hashing. FileFuns holds the shared
 * state: a list of search folders that decides where a bare file name is found, and one decrypted
 * in-memory reader that the Open methods fill and the ReadAll and ReadSection methods consume.
 * AppEnv and MySecurity sit on top of FileFuns. MySecurity reads the MachineId section of the
 * License file and compares each entry with hardware identifiers that Utils gets through WMI.
 * SysSecurity and MD5Encrypt are stand-alone helpers for DES, TripleDES, Base64 and MD5.
 */
using System;
using System.Web.Security;
using System.Management;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections;

namespace LorveRel.Security
{
	/// <summary>
	/// Resolves where configuration lives. Bare names are looked up through FileFuns, so the
	/// current directory and the registered search folders decide which file is used.
	/// </summary>
	public class AppEnv
	{
		/// <summary>
		/// 装载数据库连接参数．
		/// </summary>
		/// <returns>连接参数．</returns>
		public static DBConfig ReadConnectionConfig()
		{
			// The same code string is passed as both key and IV. If RSDB.cfg is not found,
			// DBConfig receives an empty string.
			return new DBConfig(FileFuns.ReadEncryptedFile("RSDB.cfg", "CHANGEME16CHARS!"));

		}

		/// <summary>
		/// 获取配置文件的完整路径．
		/// </summary>
		public static string ConfigFile
		{
			get 
			{
				// The name is tried relative to the current directory and then in each search
				// folder. When it is found nowhere, the path under LocalPath is still returned, so
				// the file there may not exist.
				string ConfigFileName="Config.rsc";
				string strF=FileFuns.GetFullPathFileName(ConfigFileName);
				if (strF!="")
				{
					ConfigFileName=strF;
				}
				else
				{
					ConfigFileName=LocalPath + "Config.rsc";
				}
				
				return ConfigFileName;
			}
		}
		/// <summary>
		/// Returns the application domain's base directory, which is not necessarily the current
		/// directory that GetFullPathFileName checks first.
		/// </summary>
		public static string LocalPath
		{
			get
			{
				// target main application directory when running a web app
				return AppDomain.CurrentDomain.BaseDirectory;
			}
		}
	}
}

namespace LorveRel.Security
{
	/// <summary>
	/// Summary description for FileFuns.
	/// </summary>
	public class FileFuns
	{
		private const int OF_READWRITE = 0x00000002;
		private const int OF_SHARE_DENY_NONE = 0x00000040;
		private static readonly IntPtr HFILE_ERROR = new IntPtr(-1);// HFILE error return code
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		public static extern IntPtr _lopen(string lpPathName, int iReadWrite);
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		public static extern bool CloseHandle(IntPtr hObject);
		/// <summary>
		/// Returns true both when the file is missing and when _lopen cannot open it for read-write
		/// with sharing allowed. It returns false only after a successful open, and the handle is
		/// closed again straight away.
		/// </summary>
		public static bool IsFileOpen(string filePath){
			if (!System.IO.File.Exists(filePath)){
				SonicLog.LogError(filePath+"文件都不存在!");
				return true;
						}
			IntPtr vHandle = _lopen(filePath, OF_READWRITE | OF_SHARE_DENY_NONE);
			if (vHandle == HFILE_ERROR){
				SonicLog.LogError(filePath+"文件被占用！");
				return true;
			}else{
				CloseHandle(vHandle); 
				SonicLog.LogInfo(filePath+"没有被占用！");
				return false;
			}
		}

		#region DEMAIN_SECURITY

		private static string _IV = "CHANGEME16CHARS!";
		private static string _key = "CHANGEME16CHARS!";

		#endregion

		/// <summary>
		/// Holds the decrypted text of the last file opened by Open. Every Open replaces it, so the
		/// parameterless ReadAll and ReadSection always read whichever file was opened most
		/// recently.
		/// </summary>
		private static System.IO.StreamReader	_Reader;
		/// <summary>
		/// Folders are stored with a trailing backslash and searched in the order they were added,
		/// so the first folder holding a name wins.
		/// </summary>
		private static ArrayList	_SeachingFolders = new ArrayList();

		private const int BUFFERSIZE = 5000;

		public static ArrayList SeachingFolders
		{
			get
			{
				if (_SeachingFolders == null)
				{
					_SeachingFolders = new ArrayList();
				}				
				return _SeachingFolders;
			}
		}		

		/// <summary>
		/// Any failure to open the file exclusively counts as in use. That includes a missing file
		/// or a denied access, which also return true.
		/// </summary>
		public static bool IsFileInUse(string fileName)
		{
			bool inUse = true;

			System.IO.FileStream fs = null;
			try
			{

				fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read,
				System.IO.FileShare.None);

				inUse = false;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
			return inUse;//true表示正在使用,false没有使用
		}

		/// <summary>
		/// Add seach source.
		/// </summary>
		/// <param name="pcSeachingFolder"></param>
		public static void AddSeachingFolder(string pcSeachingFolder)
		{
			// GetFolder without creation returns "" for a folder that does not exist, so such
			// folders are never added. After normalisation, "C:\data" and "C:\data\" count as one
			// entry.
			pcSeachingFolder = GetFolder(pcSeachingFolder, false);
			if (pcSeachingFolder != "" && !_SeachingFolders.Contains(pcSeachingFolder))
			{
				_SeachingFolders.Add(pcSeachingFolder);
			}
		}

		private static bool DemainSecurity()
		{
			bool lpValue = true;

			try
			{
				// Demand throws unless the current thread principal matches this name and role,
				// and the catch turns any such failure into false.
				System.Security.Permissions.PrincipalPermission per = new System.Security.Permissions.PrincipalPermission("CHANGEME16CHARS!","CHANGEME16CHARS!");
				per.Demand();
			}
			catch (Exception)
			{
				lpValue = false;
			}

			return lpValue;
		}

		/// <summary>
		/// Whether a file exists.
		/// </summary>
		/// <param name="pcFileName"></param>
		/// <returns></returns>
		public static bool FileExists(string pcFileName)
		{
			return (GetFullPathFileName(pcFileName) != "");
		}

		/// <summary>
		/// Get applictaion assembly path.
		/// </summary>
		/// <returns></returns>
		public static String GetAssemblyFolder()
		{
			// GetCallingAssembly gives the assembly of the method that called GetAssemblyFolder,
			// not necessarily this library.
			FileInfo poAssemblyFile = new FileInfo(System.Reflection.Assembly.GetCallingAssembly().Location);

			return poAssemblyFile.DirectoryName;
		}

		/// <summary>
		/// Get a foldername. If the folder esits then return else if plCreateFolder is true then create a new folder. 
		/// </summary>		
		/// <param name="pcFolder"></param>
		/// <param name="plCreateFolder"></param>
		/// <returns></returns>
		public static string GetFolder(string pcFolder, bool plCreateFolder)
		{
			string lcFolderName = pcFolder;
			// Forces exactly one trailing backslash, so "C:\data\\" becomes "C:\data\". Callers
			// can then append a file name directly.
			lcFolderName = lcFolderName.TrimEnd('\\') + "\\";

			if (System.IO.Directory.Exists(lcFolderName))
			{
				return lcFolderName;
			}

			if (plCreateFolder)
			{
				try
				{
					System.IO.Directory.CreateDirectory(lcFolderName);
				}
				catch (Exception)
				{
					// If creation fails, the caller gets "" just as for a missing folder without
					// creation.
					lcFolderName = "";
				}

				return lcFolderName;
			}

			return "";
		}

		/// <summary>
		/// Opens with the built-in key only when the principal check passes. Otherwise _Reader is
		/// left as it was.
		/// </summary>
		private static Boolean Open(string pcFileName)
		{
			bool lpValue = false;

			if (DemainSecurity())
			{
				lpValue = Open(pcFileName, _key);
			}
			
			return lpValue;
		}

		private static bool Open(string pcFileName, string pcSecurityCode)
		{
			bool lpValue = false;

			// Closing first means a failed open leaves _Reader null. ReadAll and ReadSection then
			// return "" instead of stale content from an earlier file.
			Close();

			string pcRealFileName = GetFullPathFileName(pcFileName);

			// The security code only gates the call. Decryption below always uses _key and _IV,
			// which SaveToFile also uses, so files written there can be read here.
			if (pcSecurityCode != "CHANGEME16CHARS!" || pcRealFileName == "")
			{
				return lpValue;
			}
			byte[] rgbKey = Encoding.ASCII.GetBytes(_key);
			byte[] rgbIV = Encoding.ASCII.GetBytes(_IV);

			FileStream	fileIn  = new FileStream(pcRealFileName, System.IO.FileMode.Open, 
				          System.IO.FileAccess.Read);

			// The platform's default symmetric algorithm is used, the same one SaveToFile creates,
			// and the 16 ASCII bytes form its key.
			SymmetricAlgorithm mcryptIn = SymmetricAlgorithm.Create();

			CryptoStream csIn =  new CryptoStream(fileIn, mcryptIn.CreateDecryptor(rgbKey, rgbIV), 
				            CryptoStreamMode.Read);

			MemoryStream memoryStream = new MemoryStream();
			byte[] buffer = new byte[BUFFERSIZE];
			int read = BUFFERSIZE;

			// Reading stops at the first read shorter than 5000 bytes. For example, 12000 bytes of
			// plaintext give reads of 5000, 5000 and 2000, and the loop then ends.
			while (read == BUFFERSIZE)
			{
				read = csIn.Read(buffer, 0, BUFFERSIZE);
				if (read > 0)
				{
					memoryStream.Write(buffer, 0, read);
				}
			}

			fileIn.Close();
			csIn.Close();

			// The memory stream is left positioned at its end. ReadAll rewinds it before reading.
			_Reader = new System.IO.StreamReader(memoryStream);

			return true;
		}

		public static void Close()
		{
			if (_Reader != null)
			{
				_Reader.Close();
			}

			_Reader = null;
		}

		public static string ReadAll()
		{
			string lpValue = "";
			
			// The stream is rewound and the reader's buffer discarded, so repeated calls return
			// the whole text each time.
			if (_Reader != null)
			{
				((MemoryStream)_Reader.BaseStream).Seek(0, System.IO.SeekOrigin.Begin);
				_Reader.DiscardBufferedData();
				lpValue = _Reader.ReadToEnd();
			}

			return lpValue;
		}

		public static string ReadAll(string pcFileName)
		{
			string lpValue = "";
			
			if (Open(pcFileName))
			{
				lpValue = ReadAll();
			}

			return lpValue;
		}

		public static string ReadEncryptedFile(string pcFileName)
		{
			return ReadEncryptedFile(pcFileName, _IV);
		}

		/// <summary>
		/// The code string is used as both key and IV, so its ASCII length must be a key size the
		/// default algorithm accepts. It returns "" when the file cannot be found.
		/// </summary>
		public static string ReadEncryptedFile(string pcFileName, string pcSecurityCode)
		{
			string lpValue = "";

			string pcRealFileName = GetFullPathFileName(pcFileName);

			if (pcRealFileName != "")
			{
				byte[] rgbKey = Encoding.ASCII.GetBytes(pcSecurityCode);
				byte[] rgbIV = Encoding.ASCII.GetBytes(pcSecurityCode);

				FileStream	fileIn  = new FileStream(pcRealFileName, System.IO.FileMode.Open, 
					System.IO.FileAccess.Read);

				SymmetricAlgorithm mcryptIn = SymmetricAlgorithm.Create();

				CryptoStream csIn =  new CryptoStream(fileIn, mcryptIn.CreateDecryptor(rgbKey, rgbIV), 
					CryptoStreamMode.Read);

				MemoryStream memoryStream = new MemoryStream();
				byte[] buffer = new byte[BUFFERSIZE];
				int read = BUFFERSIZE;

				while (read == BUFFERSIZE)
				{
					read = csIn.Read(buffer, 0, BUFFERSIZE);
					if (read > 0)
					{
						memoryStream.Write(buffer, 0, read);
					}
				}

				fileIn.Close();
				csIn.Close();

				System.IO.StreamReader pReader = new System.IO.StreamReader(memoryStream);

				memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
				lpValue =  pReader.ReadToEnd();
				pReader.Close();
			}

			return lpValue;
		}

		public static string ReadFileAsString(string pcFileName)
		{
			string lpValue = "";

			pcFileName = GetFullPathFileName(pcFileName);
			if (pcFileName != "")
			{
				// FileShare.ReadWrite lets this read a file that another process still has open
				// for writing.
				System.IO.StreamReader pReader = 
					new System.IO.StreamReader(new System.IO.FileStream(pcFileName, System.IO.FileMode.Open, 
																		System.IO.FileAccess.Read, 
																		System.IO.FileShare.ReadWrite));
				
				lpValue =  pReader.ReadToEnd();
				pReader.Close();
			}

			return lpValue;
		}

		/// <summary>
		/// Sections follow an INI-like layout: a "[Name]" header line, then the body lines up to
		/// the next line that both starts with '[' and ends with ']'.
		/// </summary>
		public static string ReadSection(string pcSectionName)
		{
			string lpValue = "";
			
			if (_Reader != null)
			{
				string lcContent = ReadAll();
                
				//Find position.
				pcSectionName = "[" + pcSectionName + "]";
				// The match is case-insensitive and takes the first occurrence of "[Name]"
				// anywhere in the text.
				int liSectionPos = lcContent.ToUpper().IndexOf(pcSectionName.ToUpper());

				// A header with no line break after it, for example as the last line of the file,
				// yields "".
				if (liSectionPos >= 0) liSectionPos = lcContent.IndexOf("\r\n", liSectionPos);

				if (liSectionPos < 0)
				{
					return lpValue;
				}
				
				// Skipping the two characters of "\r\n" puts the start on the first body line.
				liSectionPos += 2;
				//Seek point.
				_Reader.BaseStream.Seek(liSectionPos, System.IO.SeekOrigin.Begin);

				//Locate point.
				string lcLine = _Reader.ReadLine();
				while (lcLine != null)
				{
					if (lcLine != "" && lcLine[0] == '[' && lcLine[lcLine.Length - 1] == ']')
					{
						return lpValue;
					}

					// Body lines are rejoined with "\r\n". For "[MachineId]\r\nA\r\nB\r\n[X]", the
					// result is "A\r\nB".
					lpValue += (lpValue == "" ? "" : "\r\n") + lcLine;
					lcLine = _Reader.ReadLine();
				}
			}

			return lpValue;
		}

		/// <summary>
		/// Return section string of a encrypted file.
		/// </summary>
		/// <param name="pcSectionName"></param>
		/// <param name="pcFileName"></param>
		/// <returns></returns>
		public static string ReadSection(string pcSectionName, string pcFileName)
		{
			string lpValue = "";
			
			if (Open(pcFileName))
			{
				lpValue = ReadSection(pcSectionName);
			}

			return lpValue;
		}

		/// <summary>
		/// Unlike the public overload, this one skips the principal check and relies only on the
		/// security code.
		/// </summary>
		private static string ReadSection(string pcSectionName, string pcFileName, string pcSecurityCode)
		{
			string lpValue = "";

			if (Open(pcFileName, pcSecurityCode))
			{
				lpValue = ReadSection(pcSectionName);
			}

			return lpValue;
		}

		public static void SaveConnectionString(string pcConnStr)
		{
			if (pcConnStr != null && pcConnStr.Trim().Length > 0)
			{
				string pcFileName = GetFullPathFileName("RSDB.cfg");
				// With no connection file yet, it is created where ReadConnectionConfig looks first.
				SaveToFile(pcConnStr, pcFileName == "" ? "RSDB.cfg" : pcFileName);
			}
		}

		/// <summary>
		/// MySecurity.IsMachineValidated splits this section's text into one license entry per
		/// line.
		/// </summary>
		public static string ReadSystemLicense()
		{
			return ReadSection("MachineId", "License", "CHANGEME16CHARS!");
		}

		/// <summary>
		/// Remove anything whith the seach source.
		/// </summary>
		/// <param name="pcSeachingFolder"></param>
		public static void RemoveSeachingFolder(string pcSeachingFolder)
		{
			if (_SeachingFolders.Contains(pcSeachingFolder))
			{
				_SeachingFolders.Remove(pcSeachingFolder);
			}
		}

		/// <summary>
		/// Save a image to a specify file.
		/// </summary>
		/// <param name="poImage"></param>
		public static bool SaveImageToFile(string pcFileName, System.Drawing.Image poImage)
		{
			bool lpValue = false;
			
			if (pcFileName == "")
			{
				return lpValue;
			}
            
			System.Drawing.Imaging.ImageFormat poFormat = System.Drawing.Imaging.ImageFormat.Bmp;
			System.IO.FileInfo poFile = new System.IO.FileInfo(pcFileName);
			// Only BMP, WMF and JPG change the format, and every other extension is saved as BMP.
			// "photo.jpeg" therefore gets bitmap data, and an empty extension also gives BMP.
			switch (poFile.Extension.ToUpper().Trim().TrimStart('.'))
			{
				case "BMP":
					poFormat = System.Drawing.Imaging.ImageFormat.Bmp;
					break;
				case "WMF":
					poFormat = System.Drawing.Imaging.ImageFormat.Wmf;
					break;
				case "JPG":
					poFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
					break;
			}
			try
			{
				poImage.Save(pcFileName, poFormat);
				lpValue = true;
			}
			catch (Exception)
			{
			}

			return lpValue;
		}

		/// <summary>
		/// Writes with the same algorithm, key and IV that Open decrypts with. Characters outside
		/// ASCII are replaced during encoding and do not survive a round trip.
		/// </summary>
		public static void SaveToFile(string pcStringToSave, string pcFileName)
		{
			FileStream	fileOut  = new FileStream(pcFileName, System.IO.FileMode.OpenOrCreate, 
				System.IO.FileAccess.Write);

			// OpenOrCreate alone would keep the tail of a longer old file, so the file is
			// truncated first.
			fileOut.SetLength(0);

			byte[] rgbKey = Encoding.ASCII.GetBytes(_key);
			byte[] rgbIV = Encoding.ASCII.GetBytes(_IV);

			SymmetricAlgorithm mcryptOut = SymmetricAlgorithm.Create();

			CryptoStream csOut =  new CryptoStream(fileOut, mcryptOut.CreateEncryptor(rgbKey, rgbIV), 
				CryptoStreamMode.Write);

			byte[] toEncrypt = Encoding.ASCII.GetBytes(pcStringToSave);
			csOut.Write(toEncrypt, 0, toEncrypt.Length);

			fileOut.Flush();
			// Closing the crypto stream writes the final padded block. Without it the file would
			// end short and fail to decrypt.
			csOut.Close();

			fileOut.Close();
		}

		/// <summary>
		/// Always returns true. Errors from deleting or writing propagate as exceptions. The text
		/// is written as UTF-8 in place of any old file.
		/// </summary>
		public static bool WriteStringToFile(string pcStringToWrite, string pcFileName)
		{
			bool lpValue = true;

			if (System.IO.File.Exists(pcFileName))
			{
				System.IO.File.Delete(pcFileName);
			}

			System.IO.StreamWriter pWriter = new System.IO.StreamWriter(pcFileName, false, System.Text.Encoding.UTF8);
			pWriter.Write(pcStringToWrite);
			pWriter.Flush();
			pWriter.Close();

			return lpValue;
		}

		/// <summary>
		/// A name is tried as given, relative to the current directory, and then appended to each
		/// search folder in order. For "RSDB.cfg" with folders "C:\a\" and "C:\b\" both holding it,
		/// "C:\a\RSDB.cfg" wins.
		/// </summary>
		public static string GetFullPathFileName(string pcFileName)
		{
			string lpValue = "";
			if (System.IO.File.Exists(pcFileName))
			{
				lpValue = pcFileName;
			}
			else
			{
				foreach(String lcPath in _SeachingFolders)
				{
					string lcFileName = lcPath + pcFileName;
					if (System.IO.File.Exists(lcFileName))
					{
						lpValue = lcFileName;
						break;
					}
				}
			}

			if (lpValue != "")
			{
				// Hits are returned as absolute paths. "" means the file was found nowhere.
				lpValue = new System.IO.FileInfo(lpValue).FullName;
			}

			return lpValue;
		}
		/// <summary>
		/// Loads the whole file into memory and returns its bytes as Base64.
		/// </summary>
		public static string GetStream(string FilePath)
		{
			System.IO.FileStream f=new System.IO.FileStream(FilePath, System.IO.FileMode.Open);
			byte[] bImg=new byte[ System.Convert.ToInt32(f.Length)];
			f.Read(bImg,0,bImg.Length);
			f.Close(); 
			return System.Convert.ToBase64String(bImg);
		}



	}
}

namespace LorveRel.Security
{

	using System;
	using System.Text;
	using System.Security.Cryptography;

	/// <summary>
	/// Summary description for MySecurity.
	/// </summary>
	public class MySecurity
	{
		public MySecurity()
		{
		}

		/// <summary>
		/// Each non-empty license line is split with UtilStr.StrToArray. The machine is accepted as
		/// soon as one line matches, and hardware IDs are fetched at most once per call.
		/// </summary>
		public static Boolean IsMachineValidated()
		{
			bool lpValue = false;

			if (!lpValue)
			{
				Array xmLic = UtilStr.StrToArrayEx(FileFuns.ReadSystemLicense(),"\r\n");
				string lcCpuId = "";
				string lcHddId = "";
				foreach(string pcLic in xmLic)
				{
					if (pcLic != "")
					{
						Array _xValues = UtilStr.StrToArray(pcLic);
						string pcMachineId = _xValues.GetValue(0).ToString();
						string lcMachIds = "";
						// A line with exactly two fields and an empty first field is a CPU entry,
						// and its second field is compared with the processor ID. Every other line
						// compares its first field with the network adapter MAC list.
						if (_xValues.Length ==2 && pcMachineId == "")
						{
							pcMachineId = _xValues.GetValue(1).ToString();
							if (lcCpuId == "")
							{
								lcCpuId = Utils.GetCpuId();
							}
							lcMachIds = lcCpuId;
						}
						else
						{
							if (lcHddId == "")
							{
								lcHddId = Utils.GetMachineMac();
							}
							lcMachIds = lcHddId;
						}
						// A blank line does not reset the result, and the loop stops at the first
						// true.
						lpValue = CheckMachineIds(pcMachineId, lcMachIds);
					}
					if (lpValue){
						break;
					}
				}
			}
			return lpValue;
		}
		

		/// <summary>
		/// The hardware string is split the same way as license lines. The match is exact and
		/// case-sensitive against any element.
		/// </summary>
		private static bool CheckMachineIds(string pcMachineId, string pcHardWardIds)
		{
			bool lpValue = false;

			foreach (string lcCardId in UtilStr.StrToArray(pcHardWardIds))
			{
				if (lcCardId == pcMachineId)
				{
					return true;
				}
			}

			return lpValue;
		}
	}
}

namespace LorveRel.Security
{
	/// <summary>
	/// Summary description for SysSecurity.
	/// </summary>
	public class SysSecurity
	{
		/// <summary>
		/// DES needs an 8-byte key, and this default gives 8 ASCII bytes.
		/// </summary>
		private static string _Key = "CHANGEME";

		/// <summary>
		/// The MD5 hex digest is cut to its first 8 characters. That gives 8 ASCII bytes, which can
		/// serve directly as a DES key for Encrypt and Decrypt.
		/// </summary>
		public static string Get8Key(string pcKey)
		{
			return FormsAuthentication.HashPasswordForStoringInConfigFile(pcKey, "md5").Substring(0, 8);
		}

		/// <summary>
		/// 按系统默认值加密一字符串.
		/// </summary>
		/// <param name="pToEncrypt">被加密字符串</param>
		/// <returns>加密后的字符串</returns>
		public static string Encrypt(string pToEncrypt)
		{
			return Encrypt(pToEncrypt, _Key);
		}


		/// <summary>
		/// 用DES加密一字符串.
		/// </summary>
		/// <param name="pToEncrypt">被加密字符串</param>
		/// <param name="sKey">密钥．采用8位系统代码</param>
		/// <returns>加密后的字符串</returns>
		public static string Encrypt(string pToEncrypt, string sKey)
		{
			// Empty input returns "" without touching DES, and null input throws when Length is
			// read.
			if (pToEncrypt.Length == 0) return "";

			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] inputByteArray=System.Text.Encoding.Default.GetBytes(pToEncrypt);
				des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
				// The same 8 bytes serve as key and IV. The cipher uses DES's default mode and
				// padding, so 5 plaintext bytes pad to one 8-byte block.
				des.IV = System.Text.Encoding.ASCII.GetBytes(sKey);
				System.IO.MemoryStream ms = new System.IO.MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				StringBuilder ret = new StringBuilder();
				// Each cipher byte becomes two uppercase hex digits, so one block gives 16
				// characters.
				foreach(byte b in ms.ToArray())
				{
					ret.AppendFormat("{0:X2}", b);
				}
				return ret.ToString();
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}


		public static string Decrypt(string pToDecrypt)
		{
			return Decrypt(pToDecrypt, _Key);
		}

		public static string Decrypt(string pToDecrypt, string sKey)
		{
			if (pToDecrypt.Length == 0) return "";

			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				// Hex pairs are parsed back into bytes. An odd trailing character is ignored, so a
				// 17-character input yields 8 bytes.
				byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
				for (int x = 0; x < pToDecrypt.Length / 2; x++)
				{
					int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
					inputByteArray[x] = (byte)i;
				}
				des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
				des.IV = System.Text.Encoding.ASCII.GetBytes(sKey);
				System.IO.MemoryStream ms = new System.IO.MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				// Encoding.Default must match the code page that Encrypt used, or non-ASCII text
				// comes back altered.
				return System.Text.Encoding.Default.GetString(ms.ToArray());
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}


		/// <summary>
		/// 采用三重DES方式加密字符串.
		/// </summary>
		/// <param name="strString">要加密的字符串</param>
		/// <param name="strKey">密钥</param>
		/// <param name="encoding">要使用的Encoding对象</param>
		public static string Encrypt3DES(string strString, string strKey, Encoding encoding)
		{
			TripleDESCryptoServiceProvider tcsp = new TripleDESCryptoServiceProvider();
			MD5CryptoServiceProvider mcsp = new MD5CryptoServiceProvider();
			// MD5 of the key text gives 16 bytes, a two-key TripleDES key. ECB means equal
			// plaintext blocks give equal cipher blocks.
			tcsp.Key = mcsp.ComputeHash(encoding.GetBytes(strKey));
			tcsp.Mode = System.Security.Cryptography.CipherMode.ECB;
			ICryptoTransform di = tcsp.CreateEncryptor();
			byte[] input = encoding.GetBytes(strString);
  
			return Convert.ToBase64String(
				di.TransformFinalBlock(input, 0, input.Length));
		}


		/// 采用三重DES方式解密字符串.
		/// <param name="strString">要解密的字符串</param>
		/// <param name="strKey">密钥</param>
		public static string Decrypt3DES(string strString, string strKey)
		{
			//将密钥字符串拷贝到密码类
			TripleDESCryptoServiceProvider tcsp = new TripleDESCryptoServiceProvider();
			MD5CryptoServiceProvider mcsp = new MD5CryptoServiceProvider();
			// The key and result are always UTF-8, so this only reverses Encrypt3DES calls made
			// with UTF-8. Bad Base64 or a wrong key surfaces as the wrapping exception, with the
			// cause as InnerException.
			tcsp.Key = mcsp.ComputeHash(System.Text.Encoding.UTF8.GetBytes(strKey)); 
			tcsp.Mode = CipherMode.ECB;//设置为电子代码书模式
			ICryptoTransform di = tcsp.CreateDecryptor();//获取解密对象
			string retStr = "";
			try
			{
				byte[] input = Convert.FromBase64String(strString);
				retStr = System.Text.Encoding.UTF8.GetString(
					di.TransformFinalBlock(input, 0, input.Length)
					);
			}
			catch(Exception e)
			{
				throw new Exception("null",e);
			}
			return retStr;//返回解密后的字符串

		}

		/// <summary>
		/// Decodes Base64 by hand. Each group of 4 characters becomes up to 3 bytes, and the bytes
		/// are turned into text with Encoding.Default.
		/// </summary>
		public static string Base64Decode(string Message)   //解密 
		{
			if((Message.Length % 4)!=0)
				throw new System.ArgumentException("不是正确的BASE64编码，请检查。","Message");
			if(!System.Text.RegularExpressions.Regex.IsMatch(Message,@"^[A-Z0-9/+=]*$",System.Text.RegularExpressions.RegexOptions.IgnoreCase))
				throw new System.ArgumentException("包含不正确的BASE64编码，请检查。","Message");
			// '=' sits at index 64, so a padding position shows up as the value 64 and drops its
			// byte.
			string Code  =  "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";
			int Multiple = Message.Length/4;
			ArrayList DyList = new ArrayList(Multiple*3);    
			
			char[] md=Message.ToCharArray();;
			for(int i=0;i<Multiple;i++)
			{
				byte[] Dbs=new byte[4];
				Dbs[0]=(byte)Code.IndexOf(md[i*4+0]);
				Dbs[1]=(byte)Code.IndexOf(md[i*4+1]);
				Dbs[2]=(byte)Code.IndexOf(md[i*4+2]);
				Dbs[3]=(byte)Code.IndexOf(md[i*4+3]);
				byte[] Ebs=new byte[3];
				// XOR acts as OR here because the shifted bit ranges never overlap. For "TWE=",
				// the indices 19, 22, 4 and 64 give 77 and 97, which is "Ma".
				Ebs[0] = (byte)((Dbs[0]<<2) ^ ((Dbs[1]&0x30)>>4));
				if(Dbs[2]!=64)
					Ebs[1] = (byte)((Dbs[1]<<4) ^ ((Dbs[2]&0x3c)>>2));
				else
					Ebs[2] = 0;
				if(Dbs[3]!=64)
					Ebs[2] = (byte)((Dbs[2]<<6) ^ Dbs[3]);
				else
					Ebs[2] = 0;
				DyList.Add(Ebs[0]);
				if(Dbs[2]!=64)
					DyList.Add(Ebs[1]);
				if(Dbs[3]!=64)
					DyList.Add(Ebs[2]);
			}
			byte[] Dby=(byte[])DyList.ToArray(Type.GetType("System.Byte"));
			return System.Text.Encoding.Default.GetString(Dby);

		}
	}
}
namespace LorveRel.Security
{
	/// <summary>
	///  .Net C# 中的MD5加密方法.
	/// </summary>
	public class MD5Encrypt
	{
		/// <summary>
		/// One MD5 instance is reused by both methods of the object.
		/// </summary>
		private System.Security.Cryptography.MD5 md5;

		/// <summary>
		/// 功能：构造函数.
		/// 时间：2006/01/10
		/// </summary> 
		public MD5Encrypt()
		{
			//实例化MD5对象.
			md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		}

		/// <summary>
		/// 功能：对字符串进行MD5加密.
		/// 时间：2006/01/10
		/// </summary> 
		/// <param name="str"></param>
		/// <returns></returns>
		public string GetMD5FromString(string str)
		{
			// The text is hashed as UTF-16 little-endian bytes. A file holding the same text in
			// another encoding gets a different hash from GetMD5FromFile.
			byte[] srcBytes = System.Text.Encoding.Unicode.GetBytes(str);
			byte[] dstBytes = md5.ComputeHash(srcBytes,0,srcBytes.Length);
            
			// The 16 raw digest bytes are mapped to 16 characters through code page 28591 rather
			// than written as hex.
			return System.Text.Encoding.GetEncoding(28591).GetString(dstBytes);
		}

		/// <summary>
		/// 功能：对文件进行MD5加密.
		/// 时间：2006/01/10
		/// </summary> 
		/// <param name="filePath">文件路径</param>
		/// <returns></returns>
		public string GetMD5FromFile(string filePath)
		{
			// A missing file raises FileNotFoundException instead of returning an empty value.
			if(System.IO.File.Exists(filePath))
			{
				System.IO.FileStream fsObj = new System.IO.FileStream(filePath,System.IO.FileMode.Open,System.IO.FileAccess.Read);
				//按文件的原始字节计算.
				byte[] dstBytes =md5.ComputeHash(fsObj);
				fsObj.Close();
       
				return System.Text.Encoding.GetEncoding(28591).GetString(dstBytes);
                
			}
			else
			{
				throw new System.IO.FileNotFoundException("指定的文件没有找到");
			}
		}
	}
	   
}
namespace LorveRel.Security
{
    using System;
	using System.Management;
    using System.IO;

	/// <summary>
	/// Summary description for Utils.
	/// </summary>
	public class Utils    {

		/// <summary>
		/// 功能：取得服务器MAC数组列表.
		/// 时间：2006/01/10
		/// </summary>		
		public static string GetMachineMac()
		{
			string lpValue = "";
			try
			{
				// The query lists every adapter. One with no MAC adds an empty field, as in
				// "A,,B", and the order follows WMI's enumeration.
				ManagementObjectSearcher query = new ManagementObjectSearcher(new WqlObjectQuery("select AdapterType, DeviceID, ProductName, ServiceName, MACAddress from Win32_NetworkAdapter"));
				foreach (ManagementObject item in query.Get())
				{
					lpValue += (lpValue == "" ? "" : ",") + item["MACAddress"];
				}
				// On a WMI failure, the catch falls through and returns whatever was joined before
				// the error.
				return lpValue;
			}
			catch (Exception)
			{
			}
			return lpValue;
		}
        /// <summary>
        /// 获取Mac地址无法通过内核
        /// </summary>
        /// <returns></returns>
        public static string GetNetCardMACAddress()
        {
            try
            {
                // Only adapters with a MAC and a manufacturer other than the one named here are
                // considered. The loop keeps the last match, and any failure yields "".
                ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter WHERE ((MACAddress Is Not NULL) AND (Manufacturer <> 'Microsoft'))");
                string macAddress = "";

                // Process
                foreach (ManagementObject mo in query.Get())
                {
                    macAddress = mo["MACAddress"].ToString().Trim();
                }
                return macAddress;
            }
            catch
            {                    
                return "";
            }
        }
        /// <summary>
        /// 获取CUP Id
        /// </summary>
        /// <returns></returns>
        public static string GetCpuId()
        {
            // Returns the first processor's ID. No catch is present, so WMI errors reach the
            // caller, unlike GetMachineMac.
            ManagementClass mc = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                return mo.Properties["ProcessorId"].Value.ToString();
            }
            return "";
        }

        /// <summary>
        /// 取得硬盘序列
        /// </summary>
        /// <returns></returns>
        public static string getHddInfo()
        { 
            // Returns the serial of the first physical medium WMI lists, and errors reach the
            // caller.
            ManagementClass mc = new ManagementClass("Win32_PhysicalMedia");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                return mo.Properties["SerialNumber"].Value.ToString();
            }
            return "";
        }

        /// <summary>
        /// 获取BIOS序列号
        /// </summary>
        /// <returns></returns>
        public static string GetBIOSSerialNumber()
        {
            try
            {
                // Keeps the last BIOS entry's serial number, and any failure yields "".
                ManagementObjectSearcher query = new ManagementObjectSearcher("Select * From Win32_BIOS");
                string biosSerialNumber = "";

                // Process
                foreach (ManagementObject mo in query.Get())
                {
                    biosSerialNumber = mo["SerialNumber"].ToString().Trim();
                }
                return biosSerialNumber;
            }
            catch
            {
                return "";
            }
        }
    }
}
