using System;

/// <summary>
/// A T kept as JSON in a file: Load gives the object (read from the file the first time), Save writes it back.
/// </summary>
public class JsonStore<T> {
    private string path;

    public JsonStore(string path) {
        this.path = path;
    }

    public T Load() {
        throw new NotImplementedException("see issue 3");
    }

    public void Save() {
        throw new NotImplementedException("see issue 3");
    }
}
