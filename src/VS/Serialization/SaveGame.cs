/*
 * Saves and loads by opening a file stream and handing it to Player.local's Write or Read; the
 * returned SaveGame holds no data of its own.
 */
using UnityEngine;
using VS.Ships;
using VS.Quests;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace VS.Serialization
{
  public class SaveGame : ISerializable
  {

    public void Write(BinaryFormatter bf, Stream stream)
    {
      Player.local.Write(stream);
    }

    public void Read(BinaryFormatter bf, Stream stream)
    {
      Player.local.Read(stream);
    }

    /// <summary>
    /// Returns null when the file is missing; otherwise Player.local is filled from the file.
    /// </summary>
    public static SaveGame ReadFromFile(string path)
    {
      if (!File.Exists(path))
        return null;
      var save = new SaveGame();
      FileStream file = File.OpenRead(path);
      if (file == null)
        return null;
      BinaryFormatter bf = new BinaryFormatter();
      save.Read(bf, file);
      file.Close();
      return save;
    }
    public static SaveGame WriteToFile(string path)
    {
      Debug.Log("Creating save @ " + path);
      var save = new SaveGame();

      if (!Directory.Exists(Path.GetDirectoryName(path)))
        Directory.CreateDirectory(Path.GetDirectoryName(path));

      // File.Create truncates an existing save, so a shorter write leaves no old bytes behind;
      // OpenWrite creates the file when it is absent.
      FileStream file = File.Exists(path) ? File.Create(path) : File.OpenWrite(path);
      if (file == null)
        return null;
      BinaryFormatter bf = new BinaryFormatter();
      save.Write(bf, file);
      file.Close();
      return save;
    }


  }
}
