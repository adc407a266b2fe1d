/*
 * Holds the mod's saved state and reads and writes it as an indented XML file in Unity's
 * persistent data folder, named after this namespace. The SaveData defaults place the phone and
 * holder at fixed world positions, not purchased, attached or fitted. A first run or a failed read
 * falls back to these defaults. Both file methods catch exceptions and log them to the Unity log
 * and the mod console instead of passing them on.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using MSCLoader;
using UnityEngine;

namespace MokiaTownsman
{
	public class SaveData
	{
		public Vector3 PhonePosition = new Vector3(-1551f, 4.65f, 1183f);
		public Vector3 PhoneRotation = new Vector3(0f, 213.67f, 270f);
		
		public Vector3 HolderPosition = new Vector3(-1550.671f, 4.67f, 1183.25f);
		public Vector3 HolderRotation = new Vector3(342.28f, 163f, 0.422f);
		
		public bool PhonePurchased = false;
		public bool PhoneAttached = false;
		public bool HolderFitted = false;
		public int HolderBoltStage = 0;
	}
	
	public class SaveUtility
	{
		private static string modName = typeof(SaveUtility).Namespace;
		private static string path = Path.Combine(Application.persistentDataPath, modName + ".xml");

		public static void WriteFile<T>(T value)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				// Mapping the empty prefix to the empty namespace keeps the serializer from adding
				// xsi and xsd declarations to the root element.
				XmlSerializerNamespaces emptyNamespace = new XmlSerializerNamespaces();
				emptyNamespace.Add("", "");
				
				using (StreamWriter streamWriter = new StreamWriter(path))
				{
					XmlWriterSettings settings = new XmlWriterSettings()
					{
						Indent = true,
						IndentChars = "    ",
						NewLineOnAttributes = false,
						OmitXmlDeclaration = true
					};
					XmlWriter xmlWriter = XmlWriter.Create(streamWriter, settings);
					serializer.Serialize(xmlWriter, value, emptyNamespace);
					xmlWriter.Close();
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
				ModConsole.Error(modName + ": " + ex.ToString());
			}
		}
		
		public static SaveData ReadFile<T>()
		{
			try
			{
				if (File.Exists(path))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(T));
					using (StreamReader streamReader = new StreamReader(path))
					{
						XmlReader xmlReader = XmlReader.Create(streamReader);
						return serializer.Deserialize(xmlReader) as SaveData;
					}
				}
				
				// A missing file means nothing has been saved yet, so defaults are returned rather
				// than an error.
				return new SaveData();
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
				ModConsole.Error(modName + ": " + ex.ToString());
				return new SaveData();
			}
		}
	}
}
