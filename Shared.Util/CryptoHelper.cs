/*
 * Encrypts and decrypts byte arrays with Rijndael (CryptoStream over MemoryStream), using a key
 * and an IV both derived from one password through Rfc2898DeriveBytes. Encode and Decode derive
 * the key and IV from the same instance salt fields and the same key length, so data decrypts only
 * with the password it was encrypted with. The static EncryptFile and DecryptFile methods check
 * their arguments for null and call these with a 4096-byte buffer.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace Shared.Util
{
    public class CryptoHelper
    {
        /// <summary>
        /// Salt for deriving the key; Decode must use the same bytes as Encode, or it derives a
        /// different key.
        /// </summary>
        private byte[] m_bKeySalt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Salt for deriving the IV; it is kept separate from the key salt and must also match
        /// between Encode and Decode.
        /// </summary>
        private byte[] m_bIVSalt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// 指定プレーンテキストをパスワードを用いて暗号化する。
        /// </summary>
        /// <param name="byteSourceByte">暗号化するプレーンデータ。</param>
        /// <param name="strPassword">暗号化に用いるパスワード。</param>
        /// <param name="iBufferSize">一度に読込む量（バイト）</param>
        /// <returns>暗号化した内容。</returns>
        public byte[] Encode(byte[] byteSourceByte, string strPassword, int iBufferSize)
        {
            //各ストリームがエンクリプションスコープに含まれないようにする
            MemoryStream oOutStream = null;  //いちばん外側の出力ストリーム（暗号化された結果を出力する）
            MemoryStream oInStream = null;  //いちばん外側の入力ストリーム（暗号化する直前）
            CryptoStream oCryptStream = null;
            RijndaelManaged oRijndael = null;
            Rfc2898DeriveBytes oKeyBytes = null;
            Rfc2898DeriveBytes oIVBytes = null;

            try
            {
                oOutStream = new MemoryStream();
                oInStream = new MemoryStream(byteSourceByte, false);
                byte[] byteBuffer = new byte[iBufferSize];

                long lReadLen = 0;
                long lPosition = 0;
                long lLen = oInStream.Length;

                oRijndael = new RijndaelManaged();
                oKeyBytes = new Rfc2898DeriveBytes(strPassword, m_bKeySalt);
                oIVBytes = new Rfc2898DeriveBytes(strPassword, m_bIVSalt);

                //暗号化オブジェクトをつくる
                oCryptStream = new CryptoStream(oOutStream, oRijndael.CreateEncryptor(oKeyBytes.GetBytes(s_iBitLen), oIVBytes.GetBytes(16)), CryptoStreamMode.Write);

                //呼び出し先でCloseしないようにnullにしておく
                MemoryStream oRetStream = oOutStream;
                // The result stream is kept in oRetStream, so the finally block does not dispose
                // it directly.
                oOutStream = null;

                while (true)
                {
                    // Takes this branch once no more than one buffer is left. For example, with
                    // lLen 10000 and a buffer of 4096, two full reads leave lPosition at 8192, and
                    // 8192 >= 5904, so the last 1808 bytes are read and written here. Empty input
                    // also lands here, with zero bytes.
                    if (lPosition >= lLen - iBufferSize)
                    {
                        //入力バッファを最後の数バイトに合わせる
                        byteBuffer = new byte[lLen - lPosition + 1];
                        lReadLen = oInStream.Read(byteBuffer, 0, (int)(lLen - lPosition));
                        oCryptStream.Write(byteBuffer, 0, (int)lReadLen);
                        break;
                    }
                    lReadLen = oInStream.Read(byteBuffer, 0, iBufferSize);
                    oCryptStream.Write(byteBuffer, 0, iBufferSize);
                    lPosition += lReadLen;
                }

                // Encrypts the final partial block with padding. Even empty input then gives one
                // 16-byte block.
                oCryptStream.FlushFinalBlock();

                return oRetStream.ToArray();
            }
            finally
            {
                // Each object is checked for null because an exception may come before it is
                // created.
                if (oIVBytes != null) oIVBytes.Dispose();
                if (oKeyBytes != null) oKeyBytes.Dispose();
                if (oInStream != null) oInStream.Dispose();
                if (oRijndael != null) oRijndael.Dispose();
                if (oCryptStream != null) oCryptStream.Dispose();
                if (oOutStream != null) oOutStream.Dispose();
            }
        }

        /// <summary>
        /// 指定バイト配列と、パスワードから暗号化されたデータを復号してもとに戻す。
        /// </summary>
        /// <param name="byteSourceByte">パスワードで暗号化された入力バイト配列。</param>
        /// <param name="strPassword">暗号化に用いたパスワード。</param>
        /// <param name="iBufferSize">一度に読込む量（バイト）</param>
        /// <returns>復号された元データ。</returns>
        public byte[] Decode(byte[] byteSourceByte, string strPassword, int iBufferSize)
        {
            //各ストリームがDecoded Method Scopeに含まれないようにする
            MemoryStream oOutStream = null;  //いちばん外側の出力ストリーム（復号した結果を出力する）
            MemoryStream oInStream = null;  //いちばん外側の入力ストリーム（暗号化されている）
            CryptoStream oCryptStream = null;
            RijndaelManaged oRijndael = null;
            Rfc2898DeriveBytes oKeyBytes = null;
            Rfc2898DeriveBytes oIVBytes = null;
            try
            {
                oOutStream = new MemoryStream();
                oRijndael = new RijndaelManaged();
                oKeyBytes = new Rfc2898DeriveBytes(strPassword, m_bKeySalt);
                oIVBytes = new Rfc2898DeriveBytes(strPassword, m_bIVSalt);

                //暗号化された入力ストリーム
                oInStream = new MemoryStream(byteSourceByte, false);
                byte[] byteBuffer = new byte[iBufferSize];

                oCryptStream = new CryptoStream(oInStream, oRijndael.CreateDecryptor(oKeyBytes.GetBytes(s_iBitLen), oIVBytes.GetBytes(16)), CryptoStreamMode.Read);
                // The CryptoStream now owns the input stream and closes it when it is disposed, so
                // the finally block skips it.
                oInStream = null;


                while (true)
                {
                    // The decryptor removes the padding from the final block, so only the original
                    // bytes are written.
                    int iReadLen = oCryptStream.Read(byteBuffer, 0, byteBuffer.Length);   //読込むデータがなくなれば0になる。
                    if (iReadLen == 0) break;
                    oOutStream.Write(byteBuffer, 0, iReadLen);
                }

                return oOutStream.ToArray();
            }
            finally
            {
                if (oIVBytes != null) oIVBytes.Dispose();
                if (oKeyBytes != null) oKeyBytes.Dispose();
                if (oInStream != null) oInStream.Dispose();
                if (oRijndael != null) oRijndael.Dispose();
                if (oCryptStream != null) oCryptStream.Dispose();
                if (oOutStream != null) oOutStream.Dispose();
            }
        }


        /// <summary>
        /// ファイルの内容をパスワードで暗号化し、結果を返す。
        /// </summary>
        /// <param name="oInBytes">暗号化する内容</param>
        /// <param name="strSalt">暗号化で使う文字列</param>
        /// <returns>暗号化された内容</returns>
        public static byte[] EncryptFile(byte[] oInBytes, string strSalt)
        {
            if (oInBytes == null) throw new ArgumentNullException("oInBytes");
            if (strSalt == null) throw new ArgumentNullException("strSalt");

            CryptoHelper eFile = new CryptoHelper();
            // A new instance is made on each call because the salts are instance fields.
            return eFile.Encode(oInBytes, strSalt, 4096);
        }

        /// <summary>
        /// 暗号化されたファイルの内容をパスワードで復号し、結果を返す。
        /// </summary>
        /// <param name="oInBytes">暗号化された内容</param>
        /// <param name="strSalt">暗号化で使った文字列</param>
        /// <returns>復号された内容</returns>
        public static byte[] DecryptFile(byte[] oInBytes, string strSalt)
        {
            if (oInBytes == null) throw new ArgumentNullException("oInBytes");
            if (strSalt == null) throw new ArgumentNullException("strSalt");

            CryptoHelper eFile = new CryptoHelper();
            // strSalt must be the same string that was passed to EncryptFile.
            return eFile.Decode(oInBytes, strSalt, 4096);
        }

        /// <summary>
        /// Key length in bytes, used by both Encode and Decode. Changing it changes the derived
        /// key, and data encrypted before the change can no longer be decrypted.
        /// </summary>
        private static int s_iBitLen = 32;



    }
}
