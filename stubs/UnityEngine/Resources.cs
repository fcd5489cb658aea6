// Stands in for Unity's UnityEngine.Resources: reads <AppContext.BaseDirectory>/Resources; a TextAsset is a file's text, a Sprite or Texture2D a blank placeholder for a file.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path);
			// A path that names the file with its extension is found here too; Unity's
			// Resources.Load expects the extension left out.
			if (File.Exists(full))
			{
				return full;
			}
			string folder = Path.GetDirectoryName(full);
			if (!Directory.Exists(folder))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(folder))
			{
				if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
				{
					return file;
				}
			}
			return null;
		}

		static Object FromFile(string file, Type type)
		{
			Object asset;
			if (type == typeof(TextAsset))
			{
				asset = new TextAsset(File.ReadAllText(file));
			}
			else if (type == typeof(Sprite))
			{
				asset = new Sprite();
			}
			else if (type == typeof(Texture2D))
			{
				asset = new Texture2D(1, 1);
			}
			else
			{
				return null;
			}
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			string file = FindFile(path);
			return file == null ? null : (T)FromFile(file, typeof(T));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var found = new List<T>();
			string folder = Path.Combine(Root, path);
			if (Directory.Exists(folder))
			{
				string[] files = Directory.GetFiles(folder);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					if (FromFile(file, typeof(T)) is T asset)
					{
						found.Add(asset);
					}
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// Frees nothing here, unlike Unity.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}
}
