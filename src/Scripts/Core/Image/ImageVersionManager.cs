/*
 * Keeps an in-memory table of locally stored image versions, keyed first by category and then by
 * file name, and saves it to versions.bin under the persistent data path. ReadVersions replaces
 * the table from disk and falls back to an empty one on any failure. SetImageVersion edits the
 * table under a lock. WriteVersions saves it on a background thread under the same lock, so a save
 * and a SetImageVersion call never overlap.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

// Keeps in memory the versions of images stored on local storage + write to disk on each modification
public class ImageVersionManager
{
    [Serializable]
    public struct ImageVersion
    {
        public string ID;
        public int version;
        public string format;
    }

    /// <summary>
    /// The header is written first and checked first on load. A file that starts with any other
    /// string is rejected, so changing this value makes older files load as an empty table.
    /// </summary>
    private const string VersionsFileHeader = "ImageVersions1";

    private object fileVersionLock = new object();
    Dictionary<string, Dictionary<string, ImageVersion>> versions = new Dictionary<string, Dictionary<string, ImageVersion>>();

    public ImageVersionManager()
    {
    }
    public int GetImageVersion(string categoryName, string fileName)
    {
        Dictionary<string, ImageVersion> categoryImages;
        ImageVersion imageVersion;
        if (versions.TryGetValue(categoryName, out categoryImages) && (categoryImages.TryGetValue(fileName, out imageVersion)))
            return imageVersion.version;
        // -1 means no local copy is recorded. ImageManager compares this value with a server
        // version that defaults to 1, so with that default an unknown image counts as not stored.
        return -1;
    }

    public void SetImageVersion(string categoryName, string fileName, int newVersion, string format = "png")
    {
        // The writing thread enumerates the versions under this lock
        lock (fileVersionLock)
        {
            Dictionary<string, ImageVersionManager.ImageVersion> categoryImages;
            if (!versions.TryGetValue(categoryName, out categoryImages))
            {
                categoryImages = new Dictionary<string, ImageVersionManager.ImageVersion>();
                versions[categoryName] = categoryImages;
            }
            ImageVersionManager.ImageVersion imageVersion;
            imageVersion.ID = fileName;
            imageVersion.format = format;
            imageVersion.version = newVersion;
            // Overwrites any earlier entry for the same file, so there is one record per category
            // and file name.
            categoryImages[fileName] = imageVersion;
        }
    }

    public void ReadVersions()
    {
        FileStream flux = null;
        try
        {
            // FileMode.Open throws when the file does not exist yet, as on first launch. The catch
            // below then starts from an empty table, as it also does for a bad header or truncated
            // data.
            flux = new FileStream(Application.persistentDataPath + "/versions.bin", FileMode.Open, FileAccess.Read);
            versions = DeserializeVersions(flux);
        }
        catch
        {
            versions = new Dictionary<string, Dictionary<string, ImageVersion>>();
        }
        finally
        {
            if (flux != null)
                flux.Close();
        }
    }

    public void WriteVersions()
    {
        FileStream flux = null;

        string filePath = Application.persistentDataPath + "/versions.bin";
        // This must be in a synchronized block so that a failed thread can retry properly
        Thread t = new Thread(() =>
        {
            lock (fileVersionLock)
            {
                try
                {
                    // FileMode.Create truncates an existing file, so the whole table is rewritten
                    // each time rather than appended.
                    flux = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                    SerializeVersions(flux, versions);
                    flux.Flush();
                }
                catch (Exception)
                {
                    // not enough place, or file serialization error
                }
                finally
                {
                    if (flux != null)
                        flux.Close();
                }
            }
        });
        // The caller does not wait for this thread, so the file can lag behind the in-memory table
        // for a short time after the method returns.
        t.Priority = System.Threading.ThreadPriority.Lowest;
        t.Start();
    }

    private static void SerializeVersions(Stream stream, Dictionary<string, Dictionary<string, ImageVersion>> versionsToWrite)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(VersionsFileHeader);
        writer.Write(versionsToWrite.Count);
        foreach (KeyValuePair<string, Dictionary<string, ImageVersion>> category in versionsToWrite)
        {
            // Null keys and fields are written as empty strings because BinaryWriter.Write(string)
            // throws on null. They are read back as empty strings, not as null.
            writer.Write(category.Key ?? string.Empty);
            Dictionary<string, ImageVersion> categoryImages = category.Value ?? new Dictionary<string, ImageVersion>();
            writer.Write(categoryImages.Count);
            foreach (KeyValuePair<string, ImageVersion> entry in categoryImages)
            {
                writer.Write(entry.Key ?? string.Empty);
                writer.Write(entry.Value.ID ?? string.Empty);
                writer.Write(entry.Value.version);
                writer.Write(entry.Value.format ?? string.Empty);
            }
        }
        writer.Flush();
    }

    private static Dictionary<string, Dictionary<string, ImageVersion>> DeserializeVersions(Stream stream)
    {
        BinaryReader reader = new BinaryReader(stream);
        // This exception reaches ReadVersions, which discards the file's contents.
        if (reader.ReadString() != VersionsFileHeader)
            throw new InvalidDataException("Unknown versions file format");

        Dictionary<string, Dictionary<string, ImageVersion>> result = new Dictionary<string, Dictionary<string, ImageVersion>>();
        // Fields are read back in the order they were written: the header and the category count,
        // then each category's name and image count, then each image's key, ID, version and
        // format.
        int categoryCount = reader.ReadInt32();
        for (int i = 0; i < categoryCount; i++)
        {
            string categoryName = reader.ReadString();
            int imageCount = reader.ReadInt32();
            Dictionary<string, ImageVersion> categoryImages = new Dictionary<string, ImageVersion>();
            for (int j = 0; j < imageCount; j++)
            {
                string key = reader.ReadString();
                ImageVersion imageVersion;
                imageVersion.ID = reader.ReadString();
                imageVersion.version = reader.ReadInt32();
                imageVersion.format = reader.ReadString();
                categoryImages[key] = imageVersion;
            }
            result[categoryName] = categoryImages;
        }
        return result;
    }
}
