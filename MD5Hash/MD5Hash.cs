using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MD5Hash
{
    /// <summary>
    /// MD5 sums of a folder's files, keyed with the change password and written as a checksum file
    /// </summary>
    public static class MD5Hash
    {
        /// <summary>
        /// MD5 of each file under path, by relative path then content, in ordinal order; "" excludes nothing
        /// </summary>
        public static Byte[] CreateMd5ForFolder(String path, String excludeFile, String excludeExtension)
        {
            String[] files = Directory.GetFiles(path, "*", SearchOption.AllDirectories)
                .Where(file => (excludeFile == "" || Path.GetFileName(file) != excludeFile)
                    && (excludeExtension == "" || Path.GetExtension(file) != excludeExtension))
                .OrderBy(file => file, StringComparer.Ordinal)
                .ToArray();
            using (MD5 md5 = MD5.Create())
            {
                foreach (String file in files)
                {
                    Byte[] name = Encoding.UTF8.GetBytes(file.Substring(path.Length).TrimStart('\\', '/'));
                    Byte[] content = File.ReadAllBytes(file);
                    md5.TransformBlock(name, 0, name.Length, null, 0);
                    md5.TransformBlock(content, 0, content.Length, null, 0);
                }
                md5.TransformFinalBlock(new Byte[0], 0, 0);
                return md5.Hash;
            }
        }

        /// <summary>
        /// HMAC-MD5 of data, keyed with the password's UTF-8 bytes
        /// </summary>
        public static Byte[] CreateHash(Byte[] data, String password)
        {
            using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(password)))
            {
                return hmac.ComputeHash(data);
            }
        }

        /// <summary>
        /// The folder's checksum file, beside the folder so that it is not summed
        /// </summary>
        public static String GetFileName(String folder)
        {
            return folder + ".md5";
        }

        /// <summary>
        /// Writes bytes as the whole file; false when it cannot be written
        /// </summary>
        public static Boolean ByteArrayToFile(String path, Byte[] bytes)
        {
            try
            {
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return false;
        }
    }
}
