using System;
using System.Collections.Generic;
using System.IO;

namespace DraleVik {
  /// <summary>
  /// Paths are relative to persistentDataPath and empty by default.
  /// </summary>
  public class UserTexture {
    public UserTexture() {
      TexturePath = String.Empty;
      ThumbnailPath128 = String.Empty;
      ThumbnailPath256 = String.Empty;
    }
    public String TexturePath { get; set; }
    public String ThumbnailPath128 { get; set; }
    public String ThumbnailPath256 { get; set; }

    // Return paths suitable for loading files.
    public String ThumbnailLoadPath(int size) {
      // Any size other than 128 gets the 256 thumbnail.
      String localPath = size == 128 ? ThumbnailPath128 : ThumbnailPath256;
      String thumbPath = Path.Combine(UnityEngine.Application.persistentDataPath, localPath);
      return "file://" + thumbPath;
    }

    public String TextureLoadPath() {
      return "file://" + Path.Combine(UnityEngine.Application.persistentDataPath, TexturePath);
    }
  }

  public static class UserTextureCollection {
    static String TextureExtension = "png";

    /// <summary>
    /// Returns an absolute path to the lowest free number in the folder, creating the folder if
    /// needed. File names that are not integers are ignored. Nothing is reserved, so two calls made
    /// before a file is written return the same path.
    /// </summary>
    public static String NextTexturePath(String subFolder) {
      String dir = Path.Combine(UnityEngine.Application.persistentDataPath, subFolder);
      if (!Directory.Exists(dir)) {
        Directory.CreateDirectory(dir);
      }

      String [] filenames = Directory.GetFiles(dir, "*." + TextureExtension);
      var filenumbers = new List<int>();
      foreach (String name in filenames) {
        String num = Path.GetFileNameWithoutExtension(name);
        int val;
        if (Int32.TryParse(num, out val)) {
          filenumbers.Add(val);
        }
      }

      int nextNumber = 0;
      // Gaps are filled first: with 0.png, 1.png and 3.png present, 2 is chosen.
      while (filenumbers.Contains(nextNumber)) {
        nextNumber++;
      }
      String nextPath = Path.Combine(dir, nextNumber.ToString() + "." + TextureExtension);
      ZalraDor.SafeDebug.Log("Next texture path: " + nextPath);
      return nextPath;
    }

    // Return a partial path suitable for use where the base data folder is added by some other process (e.g. binary serialization).
    public static String NextTextureSubPath(String subFolder) {
      String dir = Path.Combine(UnityEngine.Application.persistentDataPath, subFolder);
      if (!Directory.Exists(dir)) {
        Directory.CreateDirectory(dir);
      }

      String [] filenames = Directory.GetFiles(dir, "*." + TextureExtension);
      var filenumbers = new List<int>();
      foreach (String name in filenames) {
        String num = Path.GetFileNameWithoutExtension(name);
        int val;
        if (Int32.TryParse(num, out val)) {
          filenumbers.Add(val);
        }
      }

      int nextNumber = 0;
      while (filenumbers.Contains(nextNumber)) {
        nextNumber++;
      }
      String nextSubPath = Path.Combine(subFolder, nextNumber.ToString() + "." + TextureExtension);
      ZalraDor.SafeDebug.Log("Next texture sub path: " + nextSubPath);
      return nextSubPath;
    }

    public static void DeleteFileAtUnityCompatiblePath(String filePath) {
      String localPath = ZalraDor.FileUtil.PathWithoutFileProtocolPrefix(filePath);
      // File.Delete does nothing for a missing file, but it throws if the directory does not
      // exist.
      File.Delete(localPath);
    }

    /// <summary>
    /// Deletes the texture and both thumbnails in order; an exception on one skips the rest.
    /// </summary>
    public static void DeleteAssociatedFiles(ITexturedAsset texturedAsset) {
      String texDir = texturedAsset.TextureLoadPath();
      String texThumb128 = texturedAsset.ThumbnailLoadPath(128);
      String texThumb256 = texturedAsset.ThumbnailLoadPath(256);
      DeleteFileAtUnityCompatiblePath(texDir);
      DeleteFileAtUnityCompatiblePath(texThumb128);
      DeleteFileAtUnityCompatiblePath(texThumb256);
    }

    // Returns true if a conversion to relative path occurred. Returns false if the path was already relative.
    public static bool RelativePathFromPath(String mayBeAbsolutePath, String firstRelativeFolder, out String relativePath) {
      // Uses the first occurrence; string.IndexOf(string) compares culture-sensitively.
      int idx = mayBeAbsolutePath.IndexOf(firstRelativeFolder);

      // If the firstRelativeFolder was found at the very beginning of the path, it's a just relative path.
      if (idx == 0) {
        relativePath = mayBeAbsolutePath;
        return false;
      }

      // Otherwise:
      // Will be -1 if not found at all, and the below will be the whole file path.
      // Will be the index after firstRelativeFolder, which is not a relative path.
      relativePath = idx < 0 ? mayBeAbsolutePath : mayBeAbsolutePath.Substring(idx);
      return true;
    }
  }
}
