/*
 * Stores a stream as a named file and reads it back as bytes, with an optional location.
 */
using System.IO;

namespace SimpleQuiz.Services
{
    public interface ILocalStorageService
    {
        void SaveFile(string name, Stream data, string location = "");

        byte[] GetFile(string name, string location = "");
    }
}
