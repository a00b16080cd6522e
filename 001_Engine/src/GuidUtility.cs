using System;
using System.Security.Cryptography;
using System.Text;

namespace Engine
{
    /// <summary>
    /// Name-based GUIDs (RFC 4122 version 5, SHA-1): the same namespace and name always give the
    /// same GUID.
    /// </summary>
    public static class GuidUtility
    {
        public static readonly Guid UrlNamespace = new Guid("6ba7b811-9dad-11d1-80b4-00c04fd430c8");

        public static Guid Create(Guid namespaceId, string name)
        {
            // The RFC hashes the namespace in network (big-endian) byte order.
            byte[] namespaceBytes = namespaceId.ToByteArray(true);
            byte[] nameBytes = Encoding.UTF8.GetBytes(name);
            byte[] data = new byte[namespaceBytes.Length + nameBytes.Length];
            namespaceBytes.CopyTo(data, 0);
            nameBytes.CopyTo(data, namespaceBytes.Length);

            byte[] guid = new byte[16];
            Array.Copy(SHA1.HashData(data), guid, 16);
            guid[6] = (byte)((guid[6] & 0x0F) | 0x50);
            guid[8] = (byte)((guid[8] & 0x3F) | 0x80);
            return new Guid(guid, true);
        }
    }
}
