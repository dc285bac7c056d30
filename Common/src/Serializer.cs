using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.IO;
using System.IO.Compression;
using System.Web;

namespace Common
{
    public class Serializer
    {
        /// <summary>
        /// Retrieves string representation of an object together with its 
        /// value, ready to serialize into file or database or anywhere.
        /// </summary>
        public static String Object2String(object valueToConvert)
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            using (MemoryStream buffer = new MemoryStream())
            {
                using (GZipStream zipper = new GZipStream(buffer, CompressionMode.Compress))
                    binaryFormatter.Serialize(zipper, valueToConvert);
                return EncodeString(buffer.ToArray());
            }
        }


        /// <summary>
        /// Retrieves Object from its string representation
        /// </summary>
        public static Object String2Object(String text)
        {
            return String2Object(text, null);
        }

        public static Object String2Object(String text, SerializationBinder binder)
        {
            using (var inputBuffer = new MemoryStream(DecodeString(text)))
            {
                using (GZipStream unzipper = new GZipStream(inputBuffer, CompressionMode.Decompress))
                {
                    using (var outputBuffer = new MemoryStream())
                    {
                        unzipper.CopyTo(outputBuffer);
                        outputBuffer.Seek(0, SeekOrigin.Begin);
                        BinaryFormatter binaryFormatter = new BinaryFormatter() {Binder = binder};
                        return binaryFormatter.Deserialize(outputBuffer);
                    }
                }
            }
        }


        /// <summary>
        /// Encodes binary data as url safe string
        /// </summary>
        private static string EncodeString(byte[] input)
        {
            return HttpServerUtility.UrlTokenEncode(input);
        }

        /// <summary>
        /// Decodes url safe string as binary data
        /// </summary>
        private static byte[] DecodeString(string input)
        {
            return HttpServerUtility.UrlTokenDecode(input);
        }

       

    }
}
