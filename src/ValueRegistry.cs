/// <summary>
/// Holds one static map from string keys to integers, shared by all callers and null until
/// assigned.
/// </summary>
internal class ValueRegistry {
    internal static System.Collections.Generic.Dictionary<string, int> Entries;
}
