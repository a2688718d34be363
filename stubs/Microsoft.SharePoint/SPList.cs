// Stand-in for SharePoint's lists (the host is not available here): lists, fields, views, folders and items
// are the elements of the site's App_Data/Content.xml; an item's values are its attributes, named by the
// fields' internal names, and Update() writes them back to that file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Microsoft.SharePoint
{
	public class SPListCollection : IEnumerable
	{
		SPWeb web;

		internal SPListCollection(SPWeb web)
		{
			this.web = web;
		}

		public SPList this[string title]
		{
			get
			{
				XmlElement list = SPWeb.Child(web.Element, "List", "Title", title);
				if (list == null) throw new ArgumentException("List does not exist: " + title);
				return new SPList(web, list);
			}
		}

		public IEnumerator GetEnumerator()
		{
			foreach (XmlNode node in web.Element.ChildNodes)
				if (node.Name == "List") yield return new SPList(web, (XmlElement) node);
		}
	}

	public class SPList
	{
		internal SPWeb Web;
		internal XmlElement Element;

		internal SPList(SPWeb web, XmlElement element)
		{
			Web = web;
			Element = element;
			Fields = new SPFieldCollection(element);
			Views = new SPViewCollection(element);
		}

		public Guid ID { get { return new Guid(Element.GetAttribute("ID")); } }
		public int BaseTemplate { get { return int.Parse(Element.GetAttribute("BaseTemplate")); } }
		public SPFieldCollection Fields { get; private set; }
		public SPViewCollection Views { get; private set; }

		// the list's address in its web: its title, as for a library, so that "list/folder" names a folder
		internal string Url { get { return Element.GetAttribute("Title"); } }

		// all items, in all folders
		public SPListItemCollection Items { get { return Select(Element.GetElementsByTagName("Item")); } }

		// all folders, as items
		public SPListItemCollection Folders { get { return Select(Element.GetElementsByTagName("Folder")); } }

		// the items and folders of the list's top folder
		public SPListItemCollection GetItems(SPView view)
		{
			return Select(Element.ChildNodes);
		}

		// the items and folders of the query's folder
		public SPListItemCollection GetItems(SPQuery query)
		{
			return Select(query.Folder == null ? Element.ChildNodes : query.Folder.Element.ChildNodes);
		}

		public SPListItem GetItemById(int id)
		{
			foreach (SPListItem item in Items)
				if (item.ID == id) return item;
			throw new ArgumentException("Item does not exist: " + id);
		}

		SPListItemCollection Select(XmlNodeList nodes)
		{
			List<SPListItem> items = new List<SPListItem>();
			foreach (XmlNode node in nodes)
				if (node.Name == "Item" || node.Name == "Folder") items.Add(new SPListItem(this, (XmlElement) node));
			return new SPListItemCollection(items);
		}
	}

	public class SPListItemCollection : IEnumerable
	{
		List<SPListItem> items;

		internal SPListItemCollection(List<SPListItem> items)
		{
			this.items = items;
		}

		public int Count { get { return items.Count; } }
		public SPListItem this[int index] { get { return items[index]; } }

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class SPListItem
	{
		SPList list;
		XmlElement element;

		internal SPListItem(SPList list, XmlElement element)
		{
			this.list = list;
			this.element = element;
		}

		public int ID { get { return int.Parse(element.GetAttribute("ID")); } }

		// a folder's name, or an item's file name: "<ID>_.000" for an item that is no file
		public string Name
		{
			get { return element.HasAttribute("Name") ? element.GetAttribute("Name") : ID + "_.000"; }
		}

		public SPFolder Folder { get { return element.Name == "Folder" ? new SPFolder(element) : null; } }

		public object this[string fieldName]
		{
			get
			{
				switch (fieldName)
				{
					case "ID":				return ID;
					case "FileRef":			return FileRef();
					case "EncodedAbsUrl":	return new Uri(new Uri(list.Web.Url), FileRef()).AbsoluteUri;
				}
				SPField field = list.Fields.Find(fieldName);
				if (!element.HasAttribute(field.InternalName)) return null;
				string value = element.GetAttribute(field.InternalName);
				if (field.FieldValueType == typeof(DateTime)) return DateTime.Parse(value, CultureInfo.InvariantCulture);
				if (field.FieldValueType == typeof(double)) return double.Parse(value, CultureInfo.InvariantCulture);
				return value;
			}
			set
			{
				element.SetAttribute(list.Fields.Find(fieldName).InternalName, Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		public void Update()
		{
			using (StreamWriter writer = new StreamWriter(new Uri(element.OwnerDocument.BaseURI).LocalPath))
				element.OwnerDocument.Save(writer);
		}

		// the server-relative address: the web's, the list's, its folders', then the item's name
		string FileRef()
		{
			string path = Name;
			for (XmlElement folder = (XmlElement) element.ParentNode; folder.Name == "Folder"; folder = (XmlElement) folder.ParentNode)
				path = folder.GetAttribute("Name") + "/" + path;
			return new Uri(list.Web.Url).AbsolutePath.TrimEnd('/') + "/" + list.Url + "/" + path;
		}
	}

	public class SPFolder
	{
		internal XmlElement Element;

		internal SPFolder(XmlElement element)
		{
			Element = element;
		}
	}

	public class SPFieldCollection : IEnumerable
	{
		List<SPField> fields = new List<SPField>();

		internal SPFieldCollection(XmlElement list)
		{
			foreach (XmlNode node in list.ChildNodes)
				if (node.Name == "Field") fields.Add(new SPField((XmlElement) node));
		}

		public SPField this[Guid id]
		{
			get
			{
				foreach (SPField field in fields)
					if (field.Id == id) return field;
				throw new ArgumentException("Field does not exist: " + id);
			}
		}

		// by internal or display name
		public bool ContainsField(string name)
		{
			foreach (SPField field in fields)
				if (field.InternalName == name || field.Title == name) return true;
			return false;
		}

		internal SPField Find(string name)
		{
			foreach (SPField field in fields)
				if (field.InternalName == name || field.Title == name) return field;
			throw new ArgumentException("Field does not exist: " + name);
		}

		public IEnumerator GetEnumerator()
		{
			return fields.GetEnumerator();
		}
	}

	public class SPField
	{
		XmlElement element;

		internal SPField(XmlElement element)
		{
			this.element = element;
		}

		internal Guid Id { get { return element.HasAttribute("ID") ? new Guid(element.GetAttribute("ID")) : Guid.Empty; } }
		public string InternalName { get { return element.GetAttribute("Name"); } }
		// the display name: the internal name is the display name in XML's encoding, "Embed_x0020_Code" for "Embed Code"
		public string Title { get { return XmlConvert.DecodeName(InternalName); } }

		public Type FieldValueType
		{
			get
			{
				switch (element.GetAttribute("Type"))
				{
					case "DateTime":	return typeof(DateTime);
					case "Number":		return typeof(double);
					default:			return typeof(string);
				}
			}
		}
	}

	public static class SPBuiltInFieldId
	{
		public static readonly Guid Title = new Guid("fa564e0f-0c70-4ab9-b863-0177e6ddd247");
	}

	public class SPViewCollection
	{
		XmlElement list;

		internal SPViewCollection(XmlElement list)
		{
			this.list = list;
		}

		public SPView this[string name]
		{
			get
			{
				if (SPWeb.Child(list, "View", "Name", name) == null) throw new ArgumentException("View does not exist: " + name);
				return new SPView();
			}
		}
	}

	// a view of all the list's fields, with no filter
	public class SPView
	{
	}

	public class SPQuery
	{
		public SPQuery()
		{
		}

		public SPQuery(SPView view)
		{
		}

		public SPFolder Folder { get; set; }
	}
}
