// Stand-in for Easy Save 2 (Moodkie: ES2, ES2Reader, ES2Writer): typed values in files under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// tagged values ("file?tag=key"): the file holds (tag, typed value) pairs
public class ES2
{
    public static void Save<T>(T param, string identifier)
    {
        string tag, path = PathOf(identifier, out tag);
        var values = tag != null && File.Exists(path) ? ReadTags(path) : new Dictionary<string, object>();
        values[tag ?? ""] = Check(param);
        using (var w = new BinaryWriter(new MemoryStream()))
        {
            foreach (var kv in values) { w.Write(kv.Key); Put(w, kv.Value); }
            WriteFile(path, w);
        }
    }

    public static T Load<T>(string identifier)
    {
        string tag, path = PathOf(identifier, out tag);
        object value;
        if (!ReadTags(path).TryGetValue(tag ?? "", out value))
            throw new KeyNotFoundException("ES2: no tag '" + tag + "' in " + path);
        if (value != null && !(value is T))
            throw new InvalidCastException("ES2: tag '" + tag + "' holds a " + value.GetType().Name + ", not a " + typeof(T).Name);
        return (T)value;
    }

    public static bool Exists(string identifier)
    {
        string tag, path = PathOf(identifier, out tag);
        return File.Exists(path) && (tag == null || ReadTags(path).ContainsKey(tag));
    }

    // "name?tag=key" -> full path of name (relative names live in persistentDataPath) and the tag, or null
    internal static string PathOf(string identifier, out string tag)
    {
        tag = null;
        // Only the tag parameter of the query is read: others, such as encrypt or password, are
        // ignored in this stub, while Easy Save 2 acts on them.
        int q = identifier.IndexOf('?');
        if (q >= 0)
        {
            foreach (var part in identifier.Substring(q + 1).Split('&'))
                if (part.StartsWith("tag=")) tag = part.Substring(4);
            identifier = identifier.Substring(0, q);
        }
        return Path.Combine(Application.persistentDataPath, identifier);
    }

    internal static void WriteFile(string path, BinaryWriter w)
    {
        w.Flush();
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllBytes(path, ((MemoryStream)w.BaseStream).ToArray());
    }

    static Dictionary<string, object> ReadTags(string path)
    {
        var values = new Dictionary<string, object>();
        using (var r = new BinaryReader(new MemoryStream(File.ReadAllBytes(path))))
            while (r.BaseStream.Position < r.BaseStream.Length) values[r.ReadString()] = Get(r, null);
        return values;
    }

    // the value types the game saves: int, float, bool, string, Vector3
    static readonly Type[] types = { null, typeof(int), typeof(float), typeof(bool), typeof(string), typeof(Vector3) };

    internal static object Check(object value)
    {
        // Only null, int, float, bool, string and Vector3 pass; any other type throws
        // NotSupportedException in this stub, while Easy Save 2 also saves types such as Color,
        // Quaternion, arrays and lists.
        if (value != null && Array.IndexOf(types, value.GetType()) < 1)
            throw new NotSupportedException("ES2: cannot save a " + value.GetType().Name);
        return value;
    }

    internal static void Put(BinaryWriter w, object value)
    {
        int code = value == null ? 0 : Array.IndexOf(types, value.GetType());
        w.Write((byte)code);
        switch (code)
        {
            case 1: w.Write((int)value); break;
            case 2: w.Write((float)value); break;
            case 3: w.Write((bool)value); break;
            case 4: w.Write((string)value); break;
            case 5: var v = (Vector3)value; w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
        }
    }

    // reads one typed value; a different type than expected (or the end of the data) throws
    internal static object Get(BinaryReader r, Type expected)
    {
        int code = r.ReadByte();
        if (code >= types.Length) throw new InvalidDataException("ES2: unknown value type " + code);
        if (expected != null && !(code == 0 ? !expected.IsValueType : types[code] == expected))
            throw new InvalidCastException("ES2: expected a " + expected.Name + " but found a " + (code == 0 ? "null" : types[code].Name));
        switch (code)
        {
            case 1: return r.ReadInt32();
            case 2: return r.ReadSingle();
            case 3: return r.ReadBoolean();
            case 4: return r.ReadString();
            case 5: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            default: return null;
        }
    }
}

// sequential values: written in order, read back in the same order
public class ES2Writer : IDisposable
{
    public BinaryWriter writer;
    string path;

    public static ES2Writer Create(string identifier)
    {
        string tag;
        return new ES2Writer { path = ES2.PathOf(identifier, out tag), writer = new BinaryWriter(new MemoryStream()) };
    }

    public void Write<T>(T param) { ES2.Put(writer, ES2.Check(param)); }

    public void Save(bool checkForOverwrite = true) { ES2.WriteFile(path, writer); }

    public void Dispose() { writer.Dispose(); }
}

public class ES2Reader : IDisposable
{
    BinaryReader reader;

    public static ES2Reader Create(string identifier)
    {
        string tag;
        return new ES2Reader { reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(ES2.PathOf(identifier, out tag)))) };
    }

    public T Read<T>() { return (T)ES2.Get(reader, typeof(T)); }

    public void Dispose() { reader.Dispose(); }
}
