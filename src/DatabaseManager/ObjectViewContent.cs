/*
 * Keeps the server tree as an XmlDocument saved to ObjectViewContent.xml in the startup folder,
 * with ServerGroup elements under an ObjectView root and Server elements under each group. Groups
 * and servers are found by their Index attribute, and removals renumber the later siblings so that
 * Index keeps following document position. Each edit saves at once unless BeginUpdate was called;
 * EndUpdate clears the flag and saves once. RefreshObjectView rebuilds a TreeView from the
 * document.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Microsoft.Win32;
using Obbetec.Data.ObbetecClient;
using Obbetec.DatabaseManager;
using Obbetec.Manager;
using Obbetec.Manager.Forms;

namespace Obbetec.DatabaseManager
{
	public class ObjectViewContent : XmlDocument
	{
		public static string FileName
		{
			get	{return Application.StartupPath + "\\ObjectViewContent.xml" ;}
		}

		/// <summary>
		/// A plain flag with no count, so one EndUpdate ends any number of BeginUpdate calls.
		/// </summary>
		private bool isUpdating = false;
		
		public ObjectViewContent()
		{
			LoadContent();
		}

		public void BeginUpdate()
		{
			this.isUpdating = true;
		}

		public void EndUpdate()
		{
			this.isUpdating = false;
			this.SaveContent();
		}

		public void SaveContent()
		{
			if(this.isUpdating)
				return;
			Save(FileName);
		}

		public void LoadContent()
		{
			try
			{
				Load(FileName);
			}
			catch(System.IO.FileNotFoundException)
			{
				// Only a missing file falls back to an empty root; other load errors, such as
				// malformed XML, propagate.
				this.LoadDefaultContent();
			}
		}

		public void LoadDefaultContent()
		{
			LoadXml("<ObjectView></ObjectView>");
		}

		public void AddServerGroup(ServerGroup group)
		{
			XmlElement element;

			element = CreateElement("ServerGroup");
			element.SetAttribute("Name", group.GroupName);
			element.SetAttribute("Index", Convert.ToString(group.GroupIndex));
			// The group is appended last with the caller's GroupIndex, and an existing group with
			// the same Index is not checked for.
			DocumentElement.AppendChild(element);
			this.SaveContent();
		}

		public void RemoveServerGroup(ServerGroup group)
		{
			XmlNodeList nodeList;
			nodeList = this.GetElementsByTagName("ServerGroup");
			
			// GetElementsByTagName returns a live list, so after RemoveChild the later groups
			// shift down one position.
			for(int i=0; i<nodeList.Count; i++)
			{
				int index = Convert.ToInt32(nodeList[i].Attributes["Index"].InnerText);
				if(index == group.GroupIndex)
				{
					nodeList[i].ParentNode.RemoveChild(nodeList[i]);
					break;
				}
			}

			// For example, with groups indexed 0, 1 and 2, removing 1 leaves two nodes, and the
			// node now at position 1 (formerly 2) gets Index 1. This assumes Index matched
			// position before the removal.
			for(int i=group.GroupIndex; i<nodeList.Count; i++)
			{
				nodeList[i].Attributes["Index"].InnerText = Convert.ToString(i);
			}

			this.SaveContent();

		}

		public void RemoveServer(Server server)
		{
			XmlNodeList nodeList;
			nodeList = this.GetElementsByTagName("ServerGroup");
			int i;
			for(i=0; i<nodeList.Count; i++)
			{
				int index = Convert.ToInt32(nodeList[i].Attributes["Index"].InnerText);
				if(index == server.ServerGroup.GroupIndex)
				{
					break;
				}
			}

			// When no group matches, nothing is removed, but the document is still saved.
			if(i < nodeList.Count)
			{
				XmlNodeList serversNodeList = nodeList[i].SelectNodes("Server");
				for(int j=0; j<serversNodeList.Count; j++)
				{
					int index = Convert.ToInt32(serversNodeList[j].Attributes["Index"].InnerText);
					if(index == server.ServerIndex)
					{
						nodeList[i].RemoveChild(serversNodeList[j]);
						break;
					}
				}

				// The list is fetched again after the removal, so positions count only the
				// remaining servers; renumbering from ServerIndex works like the group case.
				serversNodeList = nodeList[i].SelectNodes("Server");
				for(int j=server.ServerIndex; j<serversNodeList.Count; j++)
				{
					serversNodeList[j].Attributes["Index"].InnerText = Convert.ToString(j);
				} 
			}

			this.SaveContent();

		}

		public void ReplaceServerGroup(ServerGroup group)
		{
			XmlNodeList nodeList;
			nodeList = this.GetElementsByTagName("ServerGroup");
			for(int i=0; i<nodeList.Count; i++)
			{
				int index = Convert.ToInt32(nodeList[i].Attributes["Index"].InnerText);
				if(index == group.GroupIndex)
				{
					// Only the Name attribute changes; the group keeps its Index and its servers.
					nodeList[i].Attributes["Name"].InnerText = group.GroupName;
					break;
				}
			}
			this.SaveContent();
		}

		public void ReplaceServer(Server server)
		{
			XmlNodeList nodeList;
			nodeList = this.GetElementsByTagName("ServerGroup");
			for(int i=0; i<nodeList.Count; i++)
			{
				int index = Convert.ToInt32(nodeList[i].Attributes["Index"].InnerText);
				if(index == server.ServerGroup.GroupIndex)
				{
					XmlNodeList nodes = nodeList[i].SelectNodes("Server");
					for(int j=0; j<nodes.Count; j++)
					{
						int idx = Convert.ToInt32(nodes[j].Attributes["Index"].InnerText);
						if(idx == server.ServerIndex)
						{
							// HostName, Port, ServerId and IpAddress are rewritten, and Index is
							// kept. All four attributes must already exist.
							nodes[j].Attributes["HostName"].InnerText = server.HostName;
							nodes[j].Attributes["Port"].InnerText = Convert.ToString(server.PortNumber);
							nodes[j].Attributes["ServerId"].InnerText = Convert.ToString(server.ServerId);
							nodes[j].Attributes["IpAddress"].InnerText = server.IpAddress;
							break;
						}
					}
					break;
				}
			}
			this.SaveContent();
		}

		/// <summary>
		/// Rebuilds the tree from the XML. Groups use imageIndex and servers serverImageIndex. A missing
		/// attribute or a non-numeric Index stops the rebuild with an exception.
		/// </summary>
		public void RefreshObjectView(MainForm form, TreeView treeView, int imageIndex, int serverImageIndex)
		{
			// The tree is cleared before the count check, so an empty document leaves an empty
			// tree.
			treeView.Nodes.Clear();
			XmlNodeList nodeList;
			nodeList = this.GetElementsByTagName("ServerGroup");
			if(nodeList.Count > 0)
			{
				treeView.BeginUpdate();
				for(int i=0; i<nodeList.Count; i++)
				{
					string groupName = nodeList[i].Attributes["Name"].InnerText;
					int groupIndex = Convert.ToInt32(nodeList[i].Attributes["Index"].InnerText);
					// New ServerGroup and Server objects are built on every refresh and stored in
					// node Tags.
					ServerGroup group = new ServerGroup(groupName, groupIndex);

					TreeNode groupNode = new TreeNode(groupName, imageIndex, imageIndex);
					groupNode.ContextMenu = form.serverGroupContextMenu;
					groupNode.Tag = group;
					treeView.Nodes.Add(groupNode);

					XmlNodeList serversNodeList;
					serversNodeList = nodeList[i].SelectNodes("Server");
					for(int j=0; j<serversNodeList.Count; j++)
					{
						string hostName = serversNodeList[j].Attributes["HostName"].InnerText;
						int portNumber = Convert.ToInt32(serversNodeList[j].Attributes["Port"].InnerText);
						int serverIndex = Convert.ToInt32(serversNodeList[j].Attributes["Index"].InnerText);
						int serverId = Convert.ToInt32(serversNodeList[j].Attributes["ServerId"].InnerText);
						string ipAddress = serversNodeList[j].Attributes["IpAddress"].InnerText;
						Server server = new Server(group, hostName, portNumber, serverIndex);
						server.ServerId = serverId;
						server.IpAddress = ipAddress;

						TreeNode serverNode = new TreeNode(server.Label, serverImageIndex, serverImageIndex);
						// Builds the server node's child folders before the node is added under
						// its group.
						Globals.MakeServerObjectStructure(form, serverNode, MainForm.FolderClosedImageIndex);
						serverNode.Tag = server;
						serverNode.ContextMenu = form.serverContextMenu;
						groupNode.Nodes.Add(serverNode);

						// Each loaded server also gets a monitor node in the form's ObjectView.
						form.ObjectView.CreateMonitorNode(server);
					}
				}
				treeView.EndUpdate();
			}

		}

		/// <summary>
		/// The Server element goes under the group whose Index matches the server's group. If none
		/// matches, nothing is added, but the document is still saved.
		/// </summary>
		public void AddServer(Server server)
		{
			XmlNodeList nodeList;
			nodeList = this.GetElementsByTagName("ServerGroup");
			for(int i=0; i<nodeList.Count; i++)
			{
				int index = Convert.ToInt32(nodeList[i].Attributes["Index"].InnerText);
				if(index == server.ServerGroup.GroupIndex)
				{
					XmlElement element = CreateElement("Server");
					element.SetAttribute("HostName", server.HostName);
					element.SetAttribute("Port", Convert.ToString(server.PortNumber));
					element.SetAttribute("Index", Convert.ToString(server.ServerIndex));
					element.SetAttribute("ServerId", Convert.ToString(server.ServerId));
					element.SetAttribute("IpAddress", server.IpAddress);
					nodeList[i].AppendChild(element);
					break;
				}
			}
			this.SaveContent();

		}

    }
}
