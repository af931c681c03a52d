/*
 * Encrypts and decrypts strings and files with AES using the provider's default CBC mode and PKCS7
 * padding, with each key taken as the UTF-8 bytes of a caller string. The private helpers
 * DoAesEncrypt and DoAesDecrypt do all string work and produce or accept Base64. The public string
 * methods differ only in where the IV comes from: caller text, or the MD5 hash of a fixed string.
 * The file methods build that same key and hashed IV themselves and share one format, a
 * 19-character timestamp written before and after the content, which both decrypting methods strip
 * off by position. No state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EncryptLib
{
    /// <summary>
    /// Each encrypting method pairs with one decrypting partner that derives the same IV:
    /// AesEncryptBase64 with AesDecryptBase64, GetEncodeString with GetDecodeString, and
    /// AesEncryptFile with AesDecryptFile or GetAesDecryptFileData.
    /// </summary>
    public interface EncryptTool
    {
        string AesEncryptBase64(string SourceStr, string CryptoKey, string CryptoIv);
        string AesDecryptBase64(string SourceStr, string CryptoKey, string CryptoIv);
        string GetEncodeString(string Source, string CryptoKey);
        string GetDecodeString(string Source, string CryptoKey);
        void AesEncryptFile(string sourceFile, string encryptFile, string CryptoKey);
        void AesDecryptFile(string encryptFile, string decryptFile, string CryptoKey);
        string GetAesDecryptFileData(string encryptFile, string CryptoKey);
    }

    /// <summary>
    /// Has no fields; every call creates its own AES and MD5 providers.
    /// </summary>
    public class Encrypt : EncryptTool
    {
        //加密
        private string DoAesEncrypt(string Source, byte[] keyBytes, byte[] ivBytes)
        {
            string EncryptString = "";
            try
            {
                #region Main
                // A fresh provider keeps the default CBC mode and PKCS7 padding, which
                // DoAesDecrypt relies on to reverse the result.
                AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
                // The key must be 16, 24 or 32 bytes or this assignment throws; a 16-character
                // ASCII key gives AES-128, while non-ASCII characters take more than one byte
                // each.
                aes.Key = keyBytes;
                // The IV must be exactly 16 bytes.
                aes.IV = ivBytes;

                byte[] source = Encoding.UTF8.GetBytes(Source);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(source, 0, source.Length);
                        // FlushFinalBlock writes the padded last block, so reading ms before it
                        // would miss the final block. Padding always adds 1 to 16 bytes: 5 input
                        // bytes give 16 cipher bytes, and an empty string still gives one 16-byte
                        // block, 24 Base64 characters.
                        cs.FlushFinalBlock();
                        EncryptString = Convert.ToBase64String(ms.ToArray());
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                // Exceptions such as a bad key size reach the caller unchanged.
                throw;
            }
            return EncryptString;
        }

        //解密
        private string DoAesDecrypt(string Source, byte[] keyBytes, byte[] ivBytes)
        {
            string DecryptString = "";
            try
            {
                #region Main
                AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
                aes.Key = keyBytes;
                aes.IV = ivBytes;

                // Input must be Base64 text as produced by DoAesEncrypt; any other text throws
                // FormatException before decryption starts.
                byte[] source = Convert.FromBase64String(Source);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(source, 0, source.Length);
                        // Padding is checked and removed here, so a wrong key usually fails at
                        // this point with a CryptographicException.
                        cs.FlushFinalBlock();
                        // Decoded as UTF-8 to match the encoding used before encryption.
                        DecryptString = Encoding.UTF8.GetString(ms.ToArray());
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                throw;
            }
            return DecryptString;
        }

        //AES-CBC模式数据加密
        public string AesEncryptBase64(string SourceStr, string CryptoKey, string CryptoIv)
        {
            #region Main
            // Key and IV are the raw UTF-8 bytes of the strings, so CryptoIv must encode to
            // exactly 16 bytes, for example 16 ASCII characters.
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = Encoding.UTF8.GetBytes(CryptoIv);

            return DoAesEncrypt(SourceStr, keyBytes, ivBytes);
            #endregion
        }

        //AES-CBC模式数据解密
        public string AesDecryptBase64(string SourceStr, string CryptoKey, string CryptoIv)
        {
            #region Main
            // Must receive the same key and IV strings as AesEncryptBase64 did.
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = Encoding.UTF8.GetBytes(CryptoIv);

            return DoAesDecrypt(SourceStr, keyBytes, ivBytes);
            #endregion
        }

        //AES-CBC模式数据加密
        public string GetEncodeString(string Source, string CryptoKey)
        {
            #region Main
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            // The IV is the 16-byte MD5 hash of a fixed string, so it is identical on every call
            // and matches GetDecodeString and the file methods.
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));

            return DoAesEncrypt(Source, keyBytes, ivBytes);
            #endregion
        }

        //AES-CBC模式数据解密
        public string GetDecodeString(string Source, string CryptoKey)
        {
            #region Main
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            // Derives the same IV as GetEncodeString, which its input must come from.
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));

            return DoAesDecrypt(Source, keyBytes, ivBytes);
            #endregion
        }

        public void AesEncryptFile(string sourceFile, string encryptFile, string CryptoKey)
        {
            // Null or empty arguments end the call silently, writing no file.
            if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(encryptFile) || string.IsNullOrEmpty(CryptoKey))
            {
                return;
            }

            // A missing source file likewise returns without creating encryptFile.
            if (!File.Exists(sourceFile))
            {
                return;
            }

            //设置密钥及密钥向量
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));
            aes.Key = keyBytes;
            aes.IV = ivBytes;

            // The invariant culture keeps the separators as slashes, so the text is always 19
            // ASCII characters (4+2+2+2+2+2 digits and five slashes) and dataBytes is 19 bytes;
            // both decrypting methods depend on that fixed length.
            string dts = DateTime.Now.ToString("yyyy/MM/dd/HH/mm/ss", CultureInfo.InvariantCulture);
            byte[] dataBytes = Encoding.UTF8.GetBytes(dts);

            //读取源文件
            using (FileStream sourceStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                // FileMode.Create overwrites an existing encryptFile.
                using (FileStream encryptStream = new FileStream(encryptFile, FileMode.Create, FileAccess.Write))
                {
                    // The whole source is read into one buffer sized to the file's length.
                    byte[] sourceBytes = new byte[sourceStream.Length];
                    sourceStream.Read(sourceBytes, 0, sourceBytes.Length);

                    using (CryptoStream cs = new CryptoStream(encryptStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Timestamp, content and timestamp form one cipher stream; a 100-byte file
                        // becomes 138 plaintext bytes, padded to 144 cipher bytes.
                        cs.Write(dataBytes, 0, dataBytes.Length);
                        cs.Write(sourceBytes, 0, sourceBytes.Length);
                        cs.Write(dataBytes, 0, dataBytes.Length);
                        cs.FlushFinalBlock();
                    }
                }
            }
        }

        public void AesDecryptFile(string encryptFile, string decryptFile, string CryptoKey)
        {
            // Invalid arguments or a missing input file return without writing decryptFile.
            if (string.IsNullOrEmpty(encryptFile) || string.IsNullOrEmpty(decryptFile) || string.IsNullOrEmpty(CryptoKey))
            {
                return;
            }

            if (!File.Exists(encryptFile))
            {
                return;
            }

            //设置密钥及密钥向量
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));
            aes.Key = keyBytes;
            aes.IV = ivBytes;

            //读取加密文件
            using (FileStream encryptStream = new FileStream(encryptFile, FileMode.Open, FileAccess.Read))
            {
                // Opened before decryption runs, so an existing decryptFile is already truncated
                // if decryption then throws.
                using (FileStream decryptStream = new FileStream(decryptFile, FileMode.Create, FileAccess.Write))
                {
                    byte[] encryptBytes = new byte[encryptStream.Length];
                    encryptStream.Read(encryptBytes, 0, encryptBytes.Length);

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(encryptBytes, 0, encryptBytes.Length);
                            // Removes the padding, so the memory stream holds exactly timestamp,
                            // content and timestamp.
                            cs.FlushFinalBlock();

                            // Writing from offset 19 with length Length minus 38 keeps only the
                            // content: 138 decrypted bytes give back bytes 19 to 118, the original
                            // 100-byte file. Fewer than 38 decrypted bytes make the count negative
                            // and Write throws.
                            byte[] decryptBytes = memoryStream.ToArray();
                            //写入解密文件
                            decryptStream.Write(decryptBytes, 19, decryptBytes.Length - 38);
                            decryptStream.Flush();
                        }
                    }
                }
            }
        }

        public string GetAesDecryptFileData(string encryptFile, string CryptoKey)
        {
            string decryptString = "";
            // Returns an empty string, not null, for invalid arguments or a missing file.
            if (string.IsNullOrEmpty(encryptFile) || string.IsNullOrEmpty(CryptoKey))
            {
                return decryptString;
            }

            if (!File.Exists(encryptFile))
            {
                return decryptString;
            }

            //设置密钥及密钥向量
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));
            aes.Key = keyBytes;
            aes.IV = ivBytes;

            //读取加密文件
            using (FileStream encryptStream = new FileStream(encryptFile, FileMode.Open, FileAccess.Read))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // The encrypted file is read whole into memory, like in AesDecryptFile.
                    byte[] encryptBytes = new byte[encryptStream.Length];
                    encryptStream.Read(encryptBytes, 0, encryptBytes.Length);

                    using (CryptoStream cs = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(encryptBytes, 0, encryptBytes.Length);
                        cs.FlushFinalBlock();

                        byte[] decryptBytes = memoryStream.ToArray();
                        // The timestamps are ASCII, so each decodes to exactly 19 characters even
                        // when the content holds multibyte UTF-8 text.
                        string temp = Encoding.UTF8.GetString(decryptBytes);
                        // Drops 19 characters from each end; with 138 decrypted bytes of ASCII
                        // text the result is the middle 100 characters.
                        decryptString = temp.Substring(19, temp.Length - 38);
                    }
                }
            }

            // Holds only the decrypted content, without either timestamp.
            return decryptString;
        }


    }
}
