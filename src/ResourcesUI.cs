/*
 * Looks up UI strings and bitmaps from the assembly's embedded resources. Two lazily built
 * ResourceManagers are shared statically: a default one and one for the current language, which
 * differs only for "de" and is dropped whenever the code changes. Lookups try the language manager
 * first and fall back to the default when it returns null or throws.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Reflection;

namespace tallenor
{
	internal class ResourcesUI
	{
		static ResourceManager m_ResManDefault = null;
		static ResourceManager m_ResMan			= null;
		static string		   m_LanguageCode	= "";

		internal ResourcesUI()
		{}

		internal static ResourceManager ResManDefault
		{
			get
			{
				if (m_ResManDefault == null)
					m_ResManDefault		= new ResourceManager("tallenor.ResourcesUI", Assembly.GetExecutingAssembly());
				return m_ResManDefault;
			}
		}
		
		internal static ResourceManager ResMan
		{
			get
			{
				if (m_ResMan == null)
				{
					if( LanguageCode != "de" )
						m_ResMan				= new ResourceManager("tallenor.ResourcesUI", Assembly.GetExecutingAssembly());
					else
						m_ResMan				= new ResourceManager("tallenor.ResourcesUI_" + LanguageCode, Assembly.GetExecutingAssembly());
				}
				return m_ResMan;
			}
		}
		
		/// <summary>
		/// On first use, copies the system language into AppSettings and stores it through the
		/// setter. The result is lowercased, so "DE" also selects the German resources.
		/// </summary>
		internal static string LanguageCode
		{
			get
			{
				if (m_LanguageCode == "")
				{
					AppSettings.LanguageCode = AppSettings.SystemLanguageCode;
					LanguageCode = AppSettings.LanguageCode;
				}
                
				return m_LanguageCode.ToLower();
			}
			set
			{
				if (m_LanguageCode != value)
					m_ResMan = null;

				m_LanguageCode = value;
			}
		}
		
		internal static string GetResourceString(string name)
		{
			string str = "";
			try
			{
				str	= ResMan.GetString(name);
				if(str == null)
					str	= ResManDefault.GetString(name);
			}
			catch
			{
				str					= ResManDefault.GetString(name);
			}

			if (str==null)
				str = "";

			// A string missing from both managers becomes "", and surrounding whitespace is
			// trimmed.
			return str.Trim();
		}
		
		internal static Bitmap GetResourceBitmap(string name)
		{
			object obj = null;
			try
			{
				obj				= ResMan.GetObject(name);
				if(obj == null)
					obj				= ResManDefault.GetObject(name);
			}
			catch
			{
				obj					= ResManDefault.GetObject(name);
			}

		    // Null when neither manager has the name; a non-bitmap resource makes the cast throw.
		    return (Bitmap)obj;
		}
	}
}
