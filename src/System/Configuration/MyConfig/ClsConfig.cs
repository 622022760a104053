/*
 * Keeps settings in an XmlDocument whose root is <Settings>, loaded from the given file or started
 * empty when loading fails. Keys are XPath expressions evaluated against the root, so "Port/Baud"
 * means <Settings><Port><Baud>. Reads return a caller-given default when a node is missing; writes
 * create missing nodes and change only the in-memory document until Save writes it back to the
 * same path.
 */
using System;
using System.Configuration;
using System.Xml;

namespace System.Configuration.MyConfig
{
	public class ClsConfig
	{
		private XmlDocument doc;//对象
		private string xmlFileName;//文件名
		public bool FileIsTrue=false;

		public ClsConfig()
		{ 
		}
		//构造函数
		public ClsConfig(string filename)
		{ 
			xmlFileName = filename;
			doc = new XmlDocument();
			// No external resources such as a DTD are fetched while loading.
			doc.XmlResolver = null;
			try
			{
				doc.Load(xmlFileName);
				FileIsTrue = true;
			}
			catch
			{
				// Any load failure, such as a missing file or malformed XML, starts an empty
				// document; a later Save creates the file at that path.
				doc.LoadXml("<?xml version=\"1.0\" encoding=\"gb2312\"?><Settings></Settings>");
				FileIsTrue = false;
			}
		}
		//保存文件
		public void Save()
		{ 
			try
			{
				// Write errors are swallowed, so the caller gets no sign that the file was not
				// saved.
				doc.Save(xmlFileName);
			}
			catch
			{ 
			}
		}
		//读取配置结点
		public string Read(string key,string defaultvalue)
		{ 
			XmlNode	xn=doc.DocumentElement.SelectSingleNode(key); 
			// A node that exists but is empty returns "", not the default.
			if( xn!=null )
				return xn.InnerText;
			else
				return defaultvalue;
		}
		//写入配置项（带子结点）
		public void Write(string key,string childkey,string value)
		{ 
			XmlNode xn =doc.DocumentElement.SelectSingleNode(key);
			if(xn!=null)//如果已存在就修改值
			{ 
				XmlNode childxn=xn.SelectSingleNode(childkey);
				if(childxn!=null)
					childxn.InnerText=value;
				else
				{
					//如果没有则增加一段
					XmlNode newxn= doc.CreateNode(XmlNodeType.Element,childkey,"");
					newxn.InnerText=value;
					xn.AppendChild(newxn);
				}
			}
			else
			{ 
				// A missing key becomes one element directly under the root, not a path of
				// elements as in Write(key, value).
				XmlNode newxn=doc.CreateNode(XmlNodeType.Element,key,"");
				doc.DocumentElement.AppendChild(newxn);
				//添加子字段
				XmlNode childxn= doc.CreateNode(XmlNodeType.Element,childkey,"");
				childxn.InnerText=value;
				newxn.AppendChild(childxn);
			}
		}
		//写入配置项
		public void Write(string key,string value)
		{ 
			XmlNode xn =doc.DocumentElement.SelectSingleNode(key);
			if(xn!=null)
			{ 
				//如果已存在就修改值
				xn.InnerText=value;
			}
			else//如果不存在当前键，则添加该键
			{ 
				xn = doc.DocumentElement;//根结点
				// Example: "A/B/C" walks from the root, creating A, B and C only where missing,
				// then sets C's text.
				string[] tmpKeys = key.Split('/');
				foreach(string tmpslice in tmpKeys)
				{ 
					XmlNode tmpNode = xn.SelectSingleNode(tmpslice);
					if (tmpNode==null) 
					{ 
						tmpNode=doc.CreateElement(tmpslice);
						xn.AppendChild(tmpNode);
					}
					xn = tmpNode;
				}
				// Setting InnerText replaces any child elements the leaf had.
				xn.InnerText=value;
			}
		}
		//写入配置项
		public void Write(string key)
		{ 
			// Creates the path as Write(key, value) does, without setting text; an existing key is
			// left untouched.
			XmlNode xn =doc.DocumentElement.SelectSingleNode(key);
			if(xn!=null)
			{ 
				//如果已存在就退出
				return;
			}
			else//如果不存在当前键，则添加该键
			{ 
				xn = doc.DocumentElement;//根结点
				string[] tmpKeys = key.Split('/');
				foreach(string tmpslice in tmpKeys)
				{ 
					XmlNode tmpNode = xn.SelectSingleNode(tmpslice);
					if (tmpNode==null) 
					{ 
						tmpNode=doc.CreateElement(tmpslice);
						xn.AppendChild(tmpNode);
					}
					xn = tmpNode;
				}
			}
		}
		//写入子节点指定子节点值
		public void ChildWrite(string key,string Childkey,string value)
		{ 
			XmlNode xn =doc.DocumentElement.SelectSingleNode(key);
			// A missing key node is added first, as Write(key) adds it.
			if(xn==null)
			{
				Write(key);
				xn = doc.DocumentElement.SelectSingleNode(key);
			}
			XmlNode Childxn = xn.SelectSingleNode(Childkey);
			if(Childxn != null)
				Childxn.InnerText=value;
			else
			{
				XmlNode newchildxn=doc.CreateElement(Childkey);
				// A new child is inserted before the key's other children.
				xn.PrependChild(newchildxn);//添加到子节点中第一项
				newchildxn.InnerText=value;
			}
		}
		//读取指定子节点的值
		public string Read(string key,string Childkey,string defaultvalue)
		{
			XmlNode xn =doc.DocumentElement.SelectSingleNode(key);
			if( xn != null)
			{
				XmlNode childNode = xn.SelectSingleNode(Childkey);
				if(childNode != null)
					return childNode.InnerText;
				else
					return defaultvalue;
			}
			else
				return defaultvalue;
		}
		//如下操作可以读取多个结点和值
		//读取指定结点下的所有指定子节点(只到最后一级的结点名)
		public string[] ReadNodes(string key,string childkey)
		{
			// Empty array when the key is missing; otherwise the text of every matching child in
			// document order.
			string[] tmpValues = new string[0];
			XmlNode xn =doc.DocumentElement.SelectSingleNode(key);
			if(xn!=null)
			{
				XmlNodeList xnl = xn.SelectNodes(childkey);
				tmpValues=new string[xnl.Count];
				for(int i=0;i<xnl.Count;i++)
					tmpValues[i]=xnl[i].InnerText;
			}
			return tmpValues;
		}
		//写入指定结点下的子结点组，该结点如果存在就删除所有子结点和属性，不存在就新建这个结点
		public void WriteNodes(string key,string childkey,string[] values)
		{
			XmlNode xn =doc.DocumentElement.SelectSingleNode(key);
			if(xn==null)
			{
				XmlNode fatherNode = doc.CreateNode(XmlNodeType.Element,key,"");
				doc.DocumentElement.AppendChild(fatherNode);
				xn=fatherNode;
			}
			// RemoveAll also drops the node's attributes; an empty values array leaves it with no
			// children.
			xn.RemoveAll();//如果存在则删除所有结点和属性
			//开始添加
			for(int i=0;i<values.Length;i++)
			{ 
				XmlNode newxn= doc.CreateNode(XmlNodeType.Element,childkey,"");
				newxn.InnerText=values[i];
				xn.AppendChild(newxn);
			}
		}
		//在DataGrid，TreeView，ListView中显示配置文件
		public XmlNodeList NodeRead()
		{
			XmlNode xn=doc.DocumentElement;//指定点
			// The list is live, so it reflects later writes.
			XmlNodeList xnl = xn.ChildNodes;
			return xnl;
		}
	}
}
