using System;
using Microsoft.Win32;
using System.Net;
using System.IO;
using System.Text;
using System.Windows.Forms;

using System.Collections;
using System.Xml;

namespace tallenor
{
	/// <summary>
	/// Fetches country, carrier and tariff lists as XML over HTTP and loads them into combo boxes.
	/// The chosen codes are kept in properties and feed the next request's query string.
	/// </summary>
	public class XmlTariff
	{
		/// <summary>
		/// internal sortable item class
		/// </summary>
		public class SortableItem : IComparer
		{
		
			/// <summary>
			/// Sort order
			/// </summary>
			public enum SortOrder : int {
				/// <summary>
				/// The values multiply the comparison result, so DESC just flips its sign.
				/// </summary>
				ASC  = 1,
				DESC = -1
			}

			private string m_name = "";
			private string m_code = "";
		
			private int sortOrder = (int)SortOrder.ASC;

			/// <summary>
			/// Standard constructor
			/// </summary>
			public SortableItem ()
			{
			}

			/// <summary>
			/// Constructor with sortorder
			/// </summary>
			/// <param name="sortOrder"></param>
			public SortableItem (SortOrder sortOrder)
			{
				this.sortOrder = (int)sortOrder;
			}

			/// <summary>
			/// Name
			/// </summary>
			public string Name
			{
				get {return m_name;}
				set {m_name = value;}
			}

			/// <summary>
			/// return "Name" for proper listbox display
			/// </summary>
			/// <returns></returns>
			public override string ToString()
			{
				// ComboBox shows an item through ToString, so this must keep returning the name.
				return Name;
			}

			/// <summary>
			/// Code
			/// </summary>
			public string Code
			{
				get {return m_code;}
				set {m_code = value;}
			}

			/// <summary>
			/// compare interface implementation
			/// </summary>
			/// <param name="dest1"></param>
			/// <param name="dest2"></param>
			/// <returns></returns>
			public int Compare(object dest1, object dest2)
			{
				// Compares display names, not codes. For example, "A" against "B" is negative with
				// ASC, and positive once multiplied by -1 for DESC.
				return dest1.ToString().CompareTo (dest2.ToString ()) * sortOrder;
			}
		}

		// for stored results
		private string m_CountryCode = "";
		private string m_CarrierCode = "";
		private string m_TariffCode = "";
		private string m_DataTariffCode = "";

		private string requiredVersion = "1.0";
		public bool VersionOK = false;

		private string ReceiveErrorText = "";

		// HTTP request object
		private HttpWebRequest request = null;

		// starting value for timeout. Will be incremented after each timeout ootil we hit MAX_TIMEOUT
		private int m_Timeout = 30000;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public XmlTariff()
		{
			ReceiveErrorText = ResourcesUI.GetResourceString ("XmlTariff.ReceiveErrorText");
		}

		/// <summary>
		/// Fill a combobox wiht countries
		/// </summary>
		/// <param name="cbobx"></param>
		/// <returns></returns>
		public bool FillCountries (ComboBox cbobx)
		{
			return FillComboBox ("http://tariffs.example/mobile/jsp/getDeviceXML.jsp?start", "countries", cbobx, "country", null, "");
		}

		/// <summary>
		/// country code /get/set
		/// </summary>
		public string CountryCode
		{
			get { return m_CountryCode; }
			set { m_CountryCode = value; }
		}

		/// <summary>
		/// Fill a combobox with carriers
		/// </summary>
		/// <param name="cbobx"></param>
		/// <returns></returns>
		public bool FillCarrier (ComboBox cbobx)
		{
			return FillComboBox ("http://tariffs.example/mobile/jsp/getDeviceXML.jsp?country=" + m_CountryCode, "", cbobx, "carrier", null, "");
		}

		/// <summary>
		/// carrier code /get/set
		/// </summary>
		public string CarrierCode
		{
			get { return m_CarrierCode; }
			set { m_CarrierCode = value; }
		}

		/// <summary>
		/// Fill two combobox with available tariff and data tariffs
		/// </summary>
		/// <param name="cbobx1"></param>
		/// <param name="cbobx2"></param>
		/// <returns></returns>
		public bool FillTariffs (ComboBox cbobx1, ComboBox cbobx2)
		{
			return FillComboBox ("http://tariffs.example/mobile/jsp/getDeviceXML.jsp?carrier=" + m_CarrierCode, "", cbobx1, "tariff", cbobx2, "datatariff");
		}

		/// <summary>
		/// Tariff code /get/set
		/// </summary>
		public string TariffCode
		{
			get { return m_TariffCode; }
			set { m_TariffCode = value; }
		}

		/// <summary>
		/// data tariff code / get/set
		/// </summary>
		public string DataTariffCode
		{
			get { return m_DataTariffCode; }
			set { m_DataTariffCode = value; }
		}

		/// <summary>
		/// Gets the tariff for current country/carrier/tariff/datatariff codes
		/// </summary>
		public string Tariff
		{
			get 
			{
				string s = "";
				try
				{
					string t = "http://tariffs.example/mobile/jsp/getDeviceXML.jsp?tariff=" + m_TariffCode;
					// dTG is added only when a data tariff is chosen. Any failure yields an empty
					// string rather than an exception.
					if (m_DataTariffCode != "")
					{
						t += "&dTG=" + m_DataTariffCode;
					}
					s = RequestURL (t);
				}
				catch {}
				return s;
			}
		}

		/// <summary>
		/// Fills a combobox with items found in a XML tag in the url
		/// </summary>
		/// <param name="url"></param>
		/// <param name="VersionNodeName"></param>
		/// <param name="cbobx1"></param>
		/// <param name="nodeName1"></param>
		/// <param name="cbobx2"></param>
		/// <param name="nodeName2"></param>
		/// <returns></returns>
		public bool FillComboBox (string url, string VersionNodeName, ComboBox cbobx1, string nodeName1, ComboBox cbobx2, string nodeName2)
		{
			bool retVal = true;
			cbobx1.Items.Clear ();
	        
			ArrayList destArray = new ArrayList ();
			int count;
			SortableItem myItem = null;
			// VersionOK is reset only for calls that check a version. Other calls leave the
			// previous result in place.
			if (VersionNodeName != "") 
			{
				VersionOK = false;
			}

			try
			{
				// On failure RequestURL returns an empty string. LoadXml then throws, which lands
				// in the catch below and shows the error entry.
				string s = RequestURL (url);
				// parse XML file
				XmlDocument doc = new XmlDocument();
				doc.LoadXml (s);
				XmlNodeList l;
				
				XmlNode n;
				XmlAttributeCollection col;
				XmlAttribute att;
				int i;
				int attcount;
				int cnt;

	            // check version, if applicable
                if (VersionNodeName != "")
				{
					l = doc.GetElementsByTagName (VersionNodeName);
					cnt = l.Count;
					if (cnt > 0)
					{
						n = l[0];
						if (n.Name == VersionNodeName)
						{
							col = n.Attributes;
							attcount = col.Count;
							if (attcount > 0)
							{
								for (i = 0; i < attcount; i++)
								{
									att = col[i];
                  
									// The attribute name is matched case-insensitively. The value
									// must equal requiredVersion exactly after trimming.
									if (att.Name.ToLower() == "version" && att.Value.Trim () == this.requiredVersion)
									{
										VersionOK = true;
									}
								}
							}
						}
					}
				}

				// fill first combobox
				l = doc.GetElementsByTagName (nodeName1);
				// GetElementsByTagName finds matches at any depth. The list is re-sorted by name
				// afterwards, and duplicates are kept.
				cnt = l.Count;
				if (cnt > 0)
				{
					destArray.Clear ();
					for (int j = 0; j < cnt; j++)
					{
						n = l[j];
						if (n.Name == nodeName1)
						{
							col = n.Attributes;
							attcount = col.Count;
							if (attcount > 0)
							{
								myItem = new SortableItem ();
								for (i = 0; i < attcount; i++)
								{
									att = col[i];
                  
									if (att.Name.ToLower() == "name")
									{
										myItem.Name = att.Value.Trim ();
									}
									if (att.Name.ToLower() == "id")
									{
										myItem.Code = att.Value.Trim ();
									}
								}
								// Entries missing a name or an id are dropped, so every listed
								// item has a non-empty Code.
								if (myItem.Name != "" && myItem.Code != "")
								{
									destArray.Add (myItem);	
								}
							}
						}
					}
			
					// add items in dest array list to list box
					count = destArray.Count;
					if (count > 0)
					{		
						destArray.Sort  (new SortableItem(SortableItem.SortOrder.ASC));
						for (int k = 0; k < count; k++) 
						{
							myItem = (SortableItem) destArray[k];
							cbobx1.Items.Add (myItem);
						}
					}
				}
				// fill second combobox, if applicable
				if (cbobx2 != null)
				{
					cbobx2.Items.Clear ();
					l = doc.GetElementsByTagName (nodeName2);
					cnt = l.Count;
					if (cnt > 0)
					{
						destArray.Clear ();
						for (int j = 0; j < cnt; j++)
						{
							n = l[j];
							if (n.Name == nodeName2)
							{
								col = n.Attributes;
								attcount = col.Count;
								if (attcount > 0)
								{
									myItem = new SortableItem ();
									for (i = 0; i < attcount; i++)
									{
										att = col[i];
                  
										if (att.Name.ToLower() == "name")
										{
											myItem.Name = att.Value.Trim ();
										}
										if (att.Name.ToLower() == "id")
										{
											myItem.Code = att.Value.Trim ();
										}
									}
									if (myItem.Name != "" && myItem.Code != "")
									{
										destArray.Add (myItem);	
									}
								}
							}
						}
			
						// add items in dest array list to list box
						count = destArray.Count;
						if (count > 0)
						{		
							destArray.Sort  (new SortableItem(SortableItem.SortOrder.ASC));
							for (int k = 0; k < count; k++) 
							{
								myItem = (SortableItem) destArray[k];
								cbobx2.Items.Add (myItem);
							}
						}
					}
				}
			}
			catch
			{
				cbobx1.Items.Clear ();
				myItem = new SortableItem ();
				myItem.Name = ReceiveErrorText;
				// The error entry is the only one with an empty Code, which sets it apart from
				// real entries.
				myItem.Code = "";
				cbobx1.Items.Add (myItem);
				if (cbobx2 != null)
				{
					cbobx2.Items.Clear ();
					myItem = new SortableItem ();
					myItem.Name = ReceiveErrorText;
					myItem.Code = "";
					cbobx2.Items.Add (myItem);
				}
				retVal = false;
				// Any failure leaves VersionOK true, so after a version check, false means a
				// document was read but carried no matching version.
				VersionOK = true;
			}
			return retVal;
		}

		/// <summary>
		/// abort current request
		/// </summary>
		public void AbortRequest()
		{
			try
			{
				// request is null between requests because a finished one clears it. The empty
				// catch absorbs that case and any Abort error.
				request.Abort ();
			}
			catch {}
		}
		
		/// <summary>
		/// increment timeout
		/// </summary>
		private void IncrementTimeout()
		{
			// Each failed request adds 30000 ms, capped at 240000 ms, which is reached after seven
			// failures. Nothing here lowers it again.
			m_Timeout += 30000;
			if (m_Timeout > (60000*4)) 
			{
				m_Timeout = (60000*4);
			}
		}
		
		/// <summary>
		/// executes httpwebrequest
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		private string RequestURL (string url)
		{
			StringBuilder sb = new StringBuilder();
			HttpWebResponse response = null;

			try
			{
				request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = m_Timeout;
				request.UserAgent = "Mozilla/4.0 (compatible; MSIE 4.01; Windows CE)\n";

				response = (HttpWebResponse)request.GetResponse();
				Stream resStream = response.GetResponseStream();
				StreamReader sr = null;
                
				// The header value is taken as an encoding name. An unknown name makes GetEncoding
				// throw, and the request then counts as failed.
				string encoding = response.ContentEncoding;
				if( encoding == "" ) 
				{
					sr = new StreamReader(resStream);
				}
				else 
				{
					Encoding enc = System.Text.Encoding.GetEncoding(encoding);
					sr = new StreamReader(resStream, enc);
				}
				Application.DoEvents();

				int bufLen = 1024;
				char[] buffer = new char[bufLen];
				int rdCount = sr.Read(buffer, 0, bufLen);

				while (rdCount > 0) 
				{
					sb.Append(new String(buffer, 0, rdCount));
					rdCount = sr.Read(buffer, 0, bufLen);
				}
				sr.Close();
				resStream.Close();
				response.Close();
				sr = null;
				resStream = null;
				response = null;
				request = null;
			}
			catch
			{
				if (response != null) response.Close();
				// A failed request lengthens the timeout for the next one and discards any partly
				// read body.
				IncrementTimeout();
				sb = new StringBuilder();
			}
			return sb.ToString ();
		}
	}
}
