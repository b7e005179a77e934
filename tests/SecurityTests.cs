/*
 * Tests the SysSecurity ciphers, encodings and 8-character key, the MD5Encrypt hashes, the machine
 * check against the MachineId section of a License file, the machine identity readers, and the
 * FileFuns file helpers. FileFuns keeps a static list of folders to search; AddSeachingFolder and
 * RemoveSeachingFolder change it, and the bare-name lookups depend on it. Temporary files go under
 * TestEnv.PathOf.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LorveRel.Security;
using Xunit;

namespace LorveRel.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void TextIsEncryptedAndHashed()
        {
            // "hello" encrypts to 16 upper-case hex characters and decrypts with the default key.
            // A different key gives a different result, and empty text stays empty.
            string lcEncrypted = SysSecurity.Encrypt("hello");
            Assert.Matches("^[0-9A-F]{16}$", lcEncrypted);
            Assert.Equal("hello", SysSecurity.Decrypt(lcEncrypted));
            string lcOwnKey = SysSecurity.Encrypt("hello", "OTHERKEY");
            Assert.NotEqual(lcEncrypted, lcOwnKey);
            Assert.Equal("hello", SysSecurity.Decrypt(lcOwnKey, "OTHERKEY"));
            Assert.Equal("", SysSecurity.Encrypt(""));

            // The key can be any string. Decrypt3DES, called without an encoding, still reads the
            // ASCII result, and a wrong key throws plain Exception.
            string lc3Des = SysSecurity.Encrypt3DES("secret text", "any key", Encoding.ASCII);
            Assert.Equal("secret text", SysSecurity.Decrypt3DES(lc3Des, "any key"));
            Assert.Throws<Exception>(() => SysSecurity.Decrypt3DES(lc3Des, "wrong key"));
            string lcUtf8 = SysSecurity.Encrypt3DES("h\u00e9llo \u4e2d", "cl\u00e9", Encoding.UTF8);
            Assert.Equal("h\u00e9llo \u4e2d", SysSecurity.Decrypt3DES(lcUtf8, "cl\u00e9"));

            Assert.Equal("Hello", SysSecurity.Base64Decode("SGVsbG8="));
            // Base64 input of the wrong length or with a character outside the alphabet is
            // rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => SysSecurity.Base64Decode("abc"));
            Assert.Throws<ArgumentException>(() => SysSecurity.Base64Decode("ab!="));
            Assert.Equal("90015098", SysSecurity.Get8Key("abc"));

            MD5Encrypt loMd5 = new MD5Encrypt();
            // The string is hashed as UTF-16 bytes. Latin-1 turns every byte 0-255 into exactly
            // one character, so it rebuilds the expected text.
            string lcHash = loMd5.GetMD5FromString("abc");
            // One character per hash byte, none of them lost.
            Encoding loLatin1 = Encoding.GetEncoding(28591);
            Assert.Equal(loLatin1.GetString(MD5.Create().ComputeHash(Encoding.Unicode.GetBytes("abc"))), lcHash);
            Assert.NotEqual(lcHash, loMd5.GetMD5FromString("abd"));
            // A file holding the same UTF-16 bytes gives the same hash, so the file is hashed as
            // raw bytes.
            File.WriteAllBytes(TestEnv.PathOf("md5.txt"), Encoding.Unicode.GetBytes("abc"));
            Assert.Equal(lcHash, loMd5.GetMD5FromFile(TestEnv.PathOf("md5.txt")));
            // Bytes that are not valid text still hash exactly, and a missing file throws
            // FileNotFoundException.
            byte[] laBinary = { 0xFF, 0xD8, 0x00, 0xD8, 0x80 };
            File.WriteAllBytes(TestEnv.PathOf("md5.bin"), laBinary);
            Assert.Equal(loLatin1.GetString(MD5.Create().ComputeHash(laBinary)), loMd5.GetMD5FromFile(TestEnv.PathOf("md5.bin")));
            Assert.Throws<FileNotFoundException>(() => loMd5.GetMD5FromFile(TestEnv.PathOf("none.txt")));
        }

        [Fact]
        public void LicenceCheckRefusesWithoutALicenceForThisMachine()
        {
            // With no License file in the test folder the machine counts as not validated.
            string lcLicense = TestEnv.PathOf("License");
            File.Delete(lcLicense);
            Assert.False(MySecurity.IsMachineValidated());

            // One line of each form: a MAC address, and ",<processor id>", neither of this machine.
            FileFuns.SaveToFile("[MachineId]\r\n00:11:22:33:44:55\r\n,NOT-THIS-CPU\r\n[Other]\r\nx", lcLicense);
            Assert.False(MySecurity.IsMachineValidated());
            // The section comes back as the lines between its header and the next header, without
            // a trailing line break.
            Assert.Equal("00:11:22:33:44:55\r\n,NOT-THIS-CPU", FileFuns.ReadSection("MachineId"));
            Assert.False(AppEnv.IsMachineValidated());
            File.Delete(lcLicense);
        }

        [Fact]
        public void MachineIdentityComesFromThisMachine()
        {
            // A comma-separated list of upper-case, colon-separated MAC addresses.
            // GetNetCardMACAddress gives the last one.
            string lcMacs = Security.Utils.GetMachineMac();
            Assert.NotEqual("", lcMacs);
            foreach (string lcMac in lcMacs.Split(','))
            {
                Assert.Matches("^([0-9A-F]{2}:){5}[0-9A-F]{2}$", lcMac);
            }
            Assert.EndsWith(Security.Utils.GetNetCardMACAddress(), lcMacs);
            Assert.NotEqual("", Security.Utils.GetCpuId());
            Assert.Equal(Security.Utils.GetCpuId(), Security.Utils.GetCpuId());
            Assert.NotNull(Security.Utils.getHddInfo());
            Assert.NotNull(Security.Utils.GetBIOSSerialNumber());
        }

        [Fact]
        public void FileHelpersFindReadAndWriteFiles()
        {
            // With true the folder is created and returned with a trailing backslash; with false a
            // missing folder gives "".
            string lcFolder = FileFuns.GetFolder(TestEnv.PathOf("sub"), true);
            Assert.EndsWith("\\", lcFolder);
            Assert.True(Directory.Exists(TestEnv.PathOf("sub")));
            Assert.Equal("", FileFuns.GetFolder(TestEnv.PathOf("none"), false));

            string lcFile = Path.Combine(TestEnv.PathOf("sub"), "a.txt");
            Assert.True(FileFuns.WriteStringToFile("h\u00e9llo", lcFile));
            // A bare name is found only in the searching folders. Once the folder is removed, in
            // the backslash form GetFolder returned, lookups give "" again.
            Assert.False(FileFuns.FileExists("a.txt"));
            FileFuns.AddSeachingFolder(TestEnv.PathOf("sub"));
            Assert.True(FileFuns.FileExists("a.txt"));
            Assert.Equal("h\u00e9llo", FileFuns.ReadFileAsString("a.txt"));
            FileFuns.RemoveSeachingFolder(lcFolder);
            Assert.Equal("", FileFuns.GetFullPathFileName("a.txt"));
            Assert.Equal("", FileFuns.ReadFileAsString("a.txt"));

            // GetStream returns the file's bytes as Base64.
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(lcFile)), FileFuns.GetStream(lcFile));
            // An exclusive handle makes the file count as in use, and closing it frees the file.
            using (new FileStream(lcFile, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.True(FileFuns.IsFileInUse(lcFile));
            }
            Assert.False(FileFuns.IsFileInUse(lcFile));
            Assert.Equal(Path.GetDirectoryName(typeof(SecurityTests).Assembly.Location), FileFuns.GetAssemblyFolder());

            // Sectioned files open only for the principal that DemainSecurity demands.
            FileFuns.SaveToFile("[A]\r\n1\r\n[B]\r\n2", TestEnv.PathOf("sections.dat"));
            // Both readers return "" when the file cannot be opened.
            Assert.Equal("", FileFuns.ReadAll("sections.dat"));
            Assert.Equal("", FileFuns.ReadSection("B", "sections.dat"));
        }

        [Fact]
        public void IsFileOpenTellsWhetherAFileCanBeOpenedForWriting()
        {
            // IsFileOpen is false for a writable file and true when opening for writing fails,
            // whether the file is missing or write-protected.
            string lcFile = TestEnv.PathOf("free.txt");
            File.WriteAllText(lcFile, "x");
            Assert.False(FileFuns.IsFileOpen(lcFile));
            Assert.True(FileFuns.IsFileOpen(TestEnv.PathOf("missing.txt")));
            // It exists, but no one may open it for writing.
            Assert.True(FileFuns.IsFileOpen("/sys/class/net/lo/address"));
        }
    }
}
