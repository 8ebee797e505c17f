/*
 * Provides file reading, writing, appending and deletion as a service by passing every call
 * unchanged to one Or.IO.Storage instance created along with the service. Each method takes the
 * directory path and the file name separately; DeleteDirectory takes only a path. Every returned
 * flag, string or byte array comes straight from that instance, so the success rules and the
 * handling of missing files are those of Or.IO.Storage.
 */
using Brirezo.Core;
using LitJson;
using Or.DI;
using UnityEngine;

namespace Brirezo.Services
{
    public class StorageService : IService
    {
        private Or.IO.Storage storage = new Or.IO.Storage();

        public StorageService() {}

        public bool NewWriteText(string path, string fileName, string args)
        {
            return storage.NewWriteText(path, fileName, args);
        }

        public bool NewWriteByte(string path, string fileName, byte[] args)
        {
            return storage.NewWriteByte(path, fileName, args);
        }

        public bool AppendWriteText(string path, string fileName, string args)
        {
            return storage.AppendWriteText(path, fileName, args);
        }

        public bool AppendWriteByte(string path, string fileName, byte[] args)
        {
            return storage.AppendWriteByte(path, fileName, args);
        }

        public string ReadText(string path, string fileName)
        {
            return storage.ReadText(path, fileName);
        }

        public byte[] ReadByte(string path, string fileName)
        {
            return storage.ReadByte(path, fileName);
        }

        public bool DeleteFile(string path, string fileName)
        {
            return storage.DeleteFile(path, fileName);
        }

        public bool DeleteDirectory(string path)
        {
            return storage.DeleteDirectory(path);
        }
    }
}
