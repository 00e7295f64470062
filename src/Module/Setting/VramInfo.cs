using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using DalraDor.File;
using UnityEngine;

namespace DalraDor.Module.Setting
{
	/// <summary>
	/// The VRAM layout of vram.xml (TABLE): the named VRAM areas, the planes' areas and places,
	/// and where the graphic slots of each type start. A missing file or element leaves the
	/// lists empty, and the users fall back on their own defaults.
	/// </summary>
	public class VramInfo
	{
		/// <summary>
		/// A plane: its area in the VRAM, its anchor and its place on the screen.
		/// </summary>
		public class Plane
		{
			public Vector2 vram;
			public Vector2 size;
			public Vector2 posAnchor;
			public Vector2 posView;
		}

		/// <summary>
		/// A graphic slot: the plane it is linked to, its place, anchor and shift.
		/// </summary>
		public class Image
		{
			public int attachPlane;
			public Vector3 posView;
			public Vector3 posAnchor;
			public Vector3 shift;
		}

		public Dictionary<string, RectInt> vramArea { get; } = new Dictionary<string, RectInt>();
		public List<Plane> listPlane { get; } = new List<Plane>();
		public List<Image> listImageBG { get; } = new List<Image>();
		public List<Image> listImageCG { get; } = new List<Image>();
		public List<Image> listImageEG { get; } = new List<Image>();
		public List<Image> listImageFG { get; } = new List<Image>();

		public VramInfo(string file)
		{
			var text = FileManager.Instance.ReadString("TABLE", file);
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			var lists = new Dictionary<string, List<Image>>
			{
				{ "bg", listImageBG }, { "cg", listImageCG }, { "eg", listImageEG }, { "fg", listImageFG },
			};
			foreach (var element in XDocument.Parse(text).Root.Elements())
			{
				switch (element.Name.LocalName)
				{
				case "area":
					vramArea[(string)element.Attribute("name")] = new RectInt(Int(element, "x"), Int(element, "y"), Int(element, "width"), Int(element, "height"));
					break;
				case "plane":
					listPlane.Add(new Plane
					{
						vram = new Vector2(Float(element, "x"), Float(element, "y")),
						size = new Vector2(Float(element, "width"), Float(element, "height")),
						posAnchor = new Vector2(Float(element, "anchorX"), Float(element, "anchorY")),
						posView = new Vector2(Float(element, "viewX"), Float(element, "viewY")),
					});
					break;
				case "image":
					List<Image> list;
					if (lists.TryGetValue((string)element.Attribute("type") ?? "", out list))
					{
						list.Add(new Image
						{
							attachPlane = Int(element, "plane"),
							posView = new Vector3(Float(element, "viewX"), Float(element, "viewY"), 0),
							posAnchor = new Vector3(Float(element, "anchorX"), Float(element, "anchorY"), 0),
							shift = new Vector3(Float(element, "shiftX"), Float(element, "shiftY"), 0),
						});
					}
					break;
				}
			}
		}

		private static float Float(XElement element, string name)
		{
			var value = (string)element.Attribute(name);
			return value == null ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
		}

		private static int Int(XElement element, string name)
		{
			return (int)Float(element, name);
		}
	}
}
