/*
 * Describes an indexable sequence of config items that can be added, removed, loaded from a file
 * path and saved to one.
 */
using System.Collections.Generic;

namespace Jalvavik.Core.Configuration
{
    public interface IConfigCollection<T> : IEnumerable<T>
    {
        T this[int index] { get; set; }

        void AddConfig(T item);
        void AddConfigs(IEnumerable<T> items);
        void LoadFromFile(string filePath);
        void RemoveConfig(T item);
        void RemoveConfigs(IEnumerable<T> items);
        void SaveToFile(string filePath);
    }
}
