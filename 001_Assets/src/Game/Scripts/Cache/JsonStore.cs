using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A T kept as JSON in a file: Load gives the object (read from the file the first time; a new T when the file is
/// absent or unreadable), callers change it in place and Save writes it back.
/// </summary>
public class JsonStore<T> where T : new() {
    private string path;
    private T data;
    private bool loaded;

    public JsonStore(string path) {
        this.path = path;
    }

    public T Load() {
        if (!loaded) {
            data = Read();
            loaded = true;
        }
        return data;
    }

    public void Save() {
        string json = JsonConvert.SerializeObject(Load(), Formatting.Indented);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        //先写临时文件再替换, 写到一半中断时旧文件仍完好
        string temp = path + ".tmp";
        File.WriteAllText(temp, json);
        File.Move(temp, path, true);
    }

    private T Read() {
        if (File.Exists(path)) {
            try {
                T value = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
                if (value != null) {
                    return value;
                }
            } catch (JsonException e) {
                Debug.LogWarning("JsonStore: " + path + " unreadable, starting empty: " + e.Message);
            }
        }
        return new T();
    }
}
