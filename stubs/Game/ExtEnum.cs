// Stand-in for the game: its extensible enums, named values kept in a registry per enum type.
using System.Collections.Generic;

public class ExtEnumType
{
    public readonly List<string> entries = [];
}

public class ExtEnum<T> where T : ExtEnum<T>
{
    public static readonly ExtEnumType values = new();
    public readonly string value;

    public ExtEnum(string value, bool register = false)
    {
        this.value = value;
        if (register && !values.entries.Contains(value)) values.entries.Add(value);
    }

    /// <summary>Position in the registry; -1 while the value is not registered.</summary>
    public int Index => values.entries.IndexOf(value);

    public void Unregister() => values.entries.Remove(value);

    public override string ToString() => value;
    public override bool Equals(object? obj) => obj is T other && other.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(ExtEnum<T>? a, ExtEnum<T>? b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(ExtEnum<T>? a, ExtEnum<T>? b) => !(a == b);
}

public class SoundID(string value, bool register = false) : ExtEnum<SoundID>(value, register)
{
    public static readonly SoundID None = new(nameof(None), true);
}
