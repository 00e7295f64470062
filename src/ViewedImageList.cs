/*
 * Records viewed image names in lower case, so lookups ignore case. Regist keeps only the names
 * the system setting accepts, and the set drops duplicates.
 */
using System.Collections.Generic;
using DalraDor.Config;

namespace DalraDor
{
	/// <summary>
	/// 見た画像 (CG の既読). SystemSetting.RegistImagePrifix で始まる名前だけを小文字で持つ.
	/// </summary>
	public class ViewedImageList
	{
		private HashSet<string> names = new HashSet<string>();

		public IEnumerable<string> Names { get { return names; } }

		public void Regist(string name)
		{
			if (name != null && ConfigData.Instance.systemSetting.IsRegistrationImage(name.ToLower()))
			{
				names.Add(name.ToLower());
			}
		}

		public bool IsRegist(string name)
		{
			return name != null && names.Contains(name.ToLower());
		}
	}
}
