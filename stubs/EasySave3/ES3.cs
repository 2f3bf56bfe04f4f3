// Stand-in for the Easy Save 3 package: real files in one save folder, written with System.Text.Json.
// A key's value is stored as JSON; a component is stored as its public fields.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

public class ES3Settings
{
    /// <summary>The save folder: ES3_SAVE_FOLDER, else the user's application data; tests set their own.</summary>
    internal static string folder = Environment.GetEnvironmentVariable("ES3_SAVE_FOLDER")
        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hunter-merge");

    internal const string DefaultFile = "SaveFile.es3";
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    internal static string PathOf(string file) { return Path.Combine(folder, file); }

    internal static JsonObject ReadFile(string file)
    {
        string path = PathOf(file);
        return File.Exists(path) ? (JsonObject)JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
    }

    internal static void WriteFile(string file, JsonObject data)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(PathOf(file), data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }

    internal static JsonNode ToNode(object value, Type type)
    {
        if (!(value is UnityEngine.Object)) return JsonSerializer.SerializeToNode(value, type, options);
        var node = new JsonObject();
        foreach (FieldInfo field in OwnFields(value.GetType())) node[field.Name] = JsonSerializer.SerializeToNode(field.GetValue(value), field.FieldType, options);
        return node;
    }

    internal static T FromNode<T>(JsonNode node)
    {
        if (!typeof(UnityEngine.Object).IsAssignableFrom(typeof(T))) return node.Deserialize<T>(options);
        var value = (T)Activator.CreateInstance(typeof(T), true);
        foreach (FieldInfo field in OwnFields(typeof(T)))
        {
            if (node[field.Name] != null) field.SetValue(value, node[field.Name].Deserialize(field.FieldType, options));
        }
        return value;
    }

    static FieldInfo[] OwnFields(Type type)
    {
        return Array.FindAll(type.GetFields(BindingFlags.Instance | BindingFlags.Public), f => f.DeclaringType.Assembly != typeof(ES3Settings).Assembly);
    }
}

public static class ES3
{
    public static void Save<T>(string key, T value)
    {
        JsonObject data = ES3Settings.ReadFile(ES3Settings.DefaultFile);
        data[key] = ES3Settings.ToNode(value, typeof(T));
        ES3Settings.WriteFile(ES3Settings.DefaultFile, data);
    }

    public static T Load<T>(string key)
    {
        JsonNode node = ES3Settings.ReadFile(ES3Settings.DefaultFile)[key];
        // Easy Save 3 throws KeyNotFoundException for a missing key and FileNotFoundException for
        // a missing file, while this stub throws ArgumentException in both cases, since a missing
        // file reads as empty.
        if (node == null) throw new ArgumentException("Key \"" + key + "\" was not found in " + ES3Settings.DefaultFile);
        return ES3Settings.FromNode<T>(node);
    }

    public static bool KeyExists(string key) { return ES3Settings.ReadFile(ES3Settings.DefaultFile).ContainsKey(key); }

    public static bool FileExists(string filePath) { return File.Exists(ES3Settings.PathOf(filePath)); }
}

public class ES3Reader : IDisposable
{
    JsonObject data;

    public static ES3Reader Create(string filePath) { return new ES3Reader { data = ES3Settings.ReadFile(filePath) }; }

    public T Read<T>(string key) { return ES3Settings.FromNode<T>(data[key]); }

    public void Dispose()
    {
    }
}

public class ES3Writer : IDisposable
{
    string file;
    JsonObject data;

    public static ES3Writer Create(string filePath, ES3Settings settings)
    {
        // The settings argument is ignored here, while in Easy Save 3 it sets the location,
        // encryption and other options.
        return new ES3Writer { file = filePath, data = ES3Settings.ReadFile(filePath) };
    }

    public void Write<T>(string key, object value) { data[key] = ES3Settings.ToNode(value, typeof(T)); }

    public void Save() { ES3Settings.WriteFile(file, data); }

    public void Dispose()
    {
    }
}
