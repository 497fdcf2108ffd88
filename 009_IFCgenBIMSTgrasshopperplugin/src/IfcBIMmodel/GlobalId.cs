using System;
using System.Text;

namespace IfcBIMmodel
{
    //IFC GlobalIds: 22 characters of the IFC base-64 alphabet holding the 128 bits of a standard GUID
    public static class GlobalId
    {
        private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        /// <summary>
        /// Checks an IFC GlobalId; the message is "GUID ok" when it is valid, else it says what is wrong
        /// </summary>
        public static (Guid guid, string message) Parse(string globalId)
        {
            if (string.IsNullOrEmpty(globalId))
            {
                return (Guid.Empty, "The IFC GlobalId is empty");
            }
            if (globalId.Length != 22)
            {
                return (Guid.Empty, $"The IFC GlobalId must have 22 characters, '{globalId}' has {globalId.Length}");
            }
            for (int i = 0; i < globalId.Length; i++)
            {
                if (Alphabet.IndexOf(globalId[i]) < 0)
                {
                    return (Guid.Empty, $"Invalid character '{globalId[i]}' at position {i + 1}, only 0-9, A-Z, a-z, _ and $ are allowed");
                }
            }
            // Two characters carry 12 bits, but the first byte holds only 8. With the first index
            // at most 3, 3*64+63 = 255 still fits, so the byte cast in Decode loses nothing.
            if (Alphabet.IndexOf(globalId[0]) > 3)
            {
                return (Guid.Empty, $"The first character '{globalId[0]}' is out of range, it must be 0, 1, 2 or 3");
            }
            return (Decode(globalId), "GUID ok");
        }

        /// <summary>
        /// Standard GUID of an IFC GlobalId (the inverse of the IFC GUID compression)
        /// </summary>
        public static Guid HashGuid(string globalId)
        {
            // This does none of Parse's checks, so pass only a GlobalId that Parse accepted.
            return Decode(globalId);
        }

        //2 characters give the first byte, then every 4 characters give 3 bytes (big-endian, as the GUID is written)
        private static Guid Decode(string globalId)
        {
            var bytes = new byte[16];
            int first = Alphabet.IndexOf(globalId[0]) * 64 + Alphabet.IndexOf(globalId[1]);
            bytes[0] = (byte)first;
            // 22 characters = 2 + 5*4 and 16 bytes = 1 + 5*3. Each group of four base-64 digits is
            // 24 bits, split high byte first.
            for (int group = 0; group < 5; group++)
            {
                int value = 0;
                for (int k = 0; k < 4; k++)
                {
                    value = value * 64 + Alphabet.IndexOf(globalId[2 + 4 * group + k]);
                }
                bytes[1 + 3 * group] = (byte)(value >> 16);
                bytes[2 + 3 * group] = (byte)(value >> 8);
                bytes[3 + 3 * group] = (byte)value;
            }
            // Building 32 hex digits keeps the bytes in written order. The Guid(byte[])
            // constructor would instead read the first three fields little-endian.
            var hex = new StringBuilder(32);
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("x2"));
            }
            return new Guid(hex.ToString());
        }
    }
}
