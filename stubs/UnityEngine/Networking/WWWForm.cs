// Stand-in of UnityEngine.WWWForm: form fields encoded as Unity does (url-encoded, or multipart once binary data is added).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<string> fieldNames = new List<string>();
        private readonly List<byte[]> formData = new List<byte[]>();
        private readonly List<string> fileNames = new List<string>();
        private readonly List<string> types = new List<string>();
        private readonly string boundary;
        private bool containsFiles;

        private const string BoundaryChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        public WWWForm() {
            System.Random rng = new System.Random();
            char[] b = new char[40];
            for (int i = 0; i < b.Length; i++) b[i] = BoundaryChars[rng.Next(BoundaryChars.Length)];
            boundary = new string(b);
        }

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

        public void AddField(string fieldName, string value, Encoding e) {
            fieldNames.Add(fieldName);
            fileNames.Add(null);
            // A null value is sent as an empty field here, while Unity passes the null on to
            // Encoding.GetBytes, which throws.
            formData.Add(e.GetBytes(value ?? ""));
            types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) {
            containsFiles = true;
            fieldNames.Add(fieldName);
            fileNames.Add(fileName ?? fieldName + ".dat");
            formData.Add(contents ?? new byte[0]);
            types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers {
            get {
                Dictionary<string, string> h = new Dictionary<string, string>();
                if (containsFiles) h["Content-Type"] = "multipart/form-data; boundary=\"" + boundary + "\"";
                else h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data {
            get {
                using (MemoryStream ms = new MemoryStream()) {
                    if (containsFiles) {
                        for (int i = 0; i < fieldNames.Count; i++) {
                            Write(ms, "--" + boundary + "\r\n");
                            Write(ms, "Content-Type: " + types[i] + "\r\n");
                            // Field and file names are written exactly as given, while Unity
                            // writes a name that is not plain 7-bit text as a Q-encoded word.
                            Write(ms, "Content-disposition: form-data; name=\"" + fieldNames[i] + "\"");
                            if (fileNames[i] != null) Write(ms, "; filename=\"" + fileNames[i] + "\"");
                            Write(ms, "\r\n\r\n");
                            ms.Write(formData[i], 0, formData[i].Length);
                            Write(ms, "\r\n");
                        }
                        Write(ms, "--" + boundary + "--\r\n");
                    } else {
                        for (int i = 0; i < fieldNames.Count; i++) {
                            if (i > 0) Write(ms, "&");
                            Write(ms, HttpUtility.UrlEncode(fieldNames[i], Encoding.UTF8));
                            Write(ms, "=");
                            Write(ms, HttpUtility.UrlEncode(formData[i]));
                        }
                    }
                    return ms.ToArray();
                }
            }
        }

        private static void Write(Stream s, string text) {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
