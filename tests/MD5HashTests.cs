/*
 * Checks that a folder's MD5 sum, keyed with a password through HMAC-MD5, is written to a checksum
 * file beside the folder, and that the sum follows content, relative names and exclusions. Each
 * test builds a fresh folder holding a.txt, b.log and sub/c.txt. Validate chains the calls in
 * order: folder sum, keyed hash, file name, create if absent, write, read back.
 */
using System;
using System.IO;
using Xunit;

namespace CM100Validator.Tests
{
    /// <summary>
    /// The Validate job's library calls, chained as ValidateButton_Click chains them
    /// </summary>
    public class MD5HashTests
    {
        private static String CreateFolder()
        {
            // The GUID parent keeps GetFileName's sibling ".md5" file out of the summed folder and
            // the shared temp root.
            String folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "UserConfigurable");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(folder, "b.log"), "beta");
            File.WriteAllText(Path.Combine(folder, "sub", "c.txt"), "gamma");
            return folder;
        }

        private static Byte[] Validate(String folder, String password)
        {
            Byte[] fileSum = MD5Hash.MD5Hash.CreateMd5ForFolder(folder, "", "");
            Byte[] encryptedFileSum = MD5Hash.MD5Hash.CreateHash(fileSum, password);
            String path = MD5Hash.MD5Hash.GetFileName(folder);
            if (!File.Exists(path))
            {
                // Disposing closes File.Create's handle so the following write can open the file.
                File.Create(path).Dispose();
            }
            Assert.True(MD5Hash.MD5Hash.ByteArrayToFile(path, encryptedFileSum));
            return File.ReadAllBytes(path);
        }

        [Fact]
        public void ValidateWritesKeyedChecksumBesideFolder()
        {
            String folder = CreateFolder();
            Byte[] written = Validate(folder, "secret");

            // HMAC-MD5 yields 16 bytes, so the file holds the keyed hash and nothing else.
            Assert.Equal(16, written.Length);
            Assert.Equal(MD5Hash.MD5Hash.CreateHash(MD5Hash.MD5Hash.CreateMd5ForFolder(folder, "", ""), "secret"), written);
            Assert.Equal(written, Validate(folder, "secret"));
            // A different password is a different HMAC key, so the written bytes change even
            // though the folder sum does not.
            Assert.NotEqual(written, Validate(folder, "other"));
        }

        [Fact]
        public void FolderSumFollowsContentNamesAndExclusions()
        {
            String folder = CreateFolder();
            // Excluding ".log" must match deleting b.log, so an excluded file adds nothing to the
            // sum.
            Byte[] withoutLog = MD5Hash.MD5Hash.CreateMd5ForFolder(folder, "", ".log");
            File.Delete(Path.Combine(folder, "b.log"));
            Assert.Equal(withoutLog, MD5Hash.MD5Hash.CreateMd5ForFolder(folder, "", ""));

            Byte[] withoutA = MD5Hash.MD5Hash.CreateMd5ForFolder(folder, "a.txt", "");
            File.Delete(Path.Combine(folder, "a.txt"));
            Assert.Equal(withoutA, MD5Hash.MD5Hash.CreateMd5ForFolder(folder, "", ""));

            File.WriteAllText(Path.Combine(folder, "sub", "c.txt"), "delta");
            Assert.NotEqual(withoutA, MD5Hash.MD5Hash.CreateMd5ForFolder(folder, "", ""));

            Byte[] before = MD5Hash.MD5Hash.CreateMd5ForFolder(folder, "", "");
            // The content stays the same, but the hashed relative name changes from sub/c.txt to
            // sub/d.txt.
            File.Move(Path.Combine(folder, "sub", "c.txt"), Path.Combine(folder, "sub", "d.txt"));
            Assert.NotEqual(before, MD5Hash.MD5Hash.CreateMd5ForFolder(folder, "", ""));
        }

        [Fact]
        public void ByteArrayToFileFailsWhenPathCannotBeWritten()
        {
            // The path names an existing directory, so the write throws and ByteArrayToFile
            // returns false.
            Assert.False(MD5Hash.MD5Hash.ByteArrayToFile(CreateFolder(), new Byte[16]));
        }
    }
}
