/*
 * Builds and updates nodes in a WinForms TreeView, where each node's Tag holds the object it shows
 * and is how the node is found again. FindObjectNode searches depth-first by exact Tag type and
 * Equals. The public methods use it to locate a server node before hanging a monitor subtree or a
 * cluster subtree under it. A missing server or instance group node raises BadNodeException.
 */
using System;
using Obbetec.Manager.Data;
using System.Windows.Forms;
using Obbetec.Manager;
using Obbetec.Manager.Forms;

namespace Obbetec.DatabaseManager
{
	public class DatabaseObjectView
	{
		private enum DatabaseObjectTypes
		{
			FolderClosed,
			FolderOpened,
			Server,
			Database,
			Table,
			Procedure,
			Instance,
			Monitor,
			SessionList,
			Activity,
			InstanceGroup
		};

		/// <summary>
		/// Indexed by the enum's ordinal: the first seven types get an empty caption unless Text is
		/// set afterwards, and a new enum member needs a matching entry here or the lookup throws.
		/// </summary>
		private string[] DatabaseObjectCaptions = new string[] {"","","","","","","",
																	   "Monitor",
																	   "Sessions",
																	   "Current activity",
																	   "Cluster"
															   };
		private TreeView _view;

		public DatabaseObjectView(TreeView view)
		{
			_view = view;
		}

		private string GetDatabaseObjectCaption(DatabaseObjectTypes objectType)
		{
			return DatabaseObjectCaptions[(int) objectType];
		}

		/// <summary>
		/// Both folder types fall through to the closed-folder image, and Instance shares the
		/// server image.
		/// </summary>
		private int GetDatabaseObjectImageIndex(DatabaseObjectTypes objectType)
		{
			if(objectType == DatabaseObjectTypes.Activity) return MainForm.ActivityImageIndex;
			if(objectType == DatabaseObjectTypes.InstanceGroup) return MainForm.ClusterImageIndex;
			if(objectType == DatabaseObjectTypes.SessionList) return MainForm.SessionsImageIndex;
			if(objectType == DatabaseObjectTypes.Monitor) return MainForm.MonitorImageIndex;
			if(objectType == DatabaseObjectTypes.Instance) return MainForm.ServerImageIndex;
			if(objectType == DatabaseObjectTypes.Procedure) return MainForm.ProcedureImageIndex;
			if(objectType == DatabaseObjectTypes.Table) return MainForm.TableImageIndex;
			if(objectType == DatabaseObjectTypes.Server)  return MainForm.ServerImageIndex;
			if(objectType == DatabaseObjectTypes.Database) return MainForm.DatabaseImageIndex;
			return MainForm.FolderClosedImageIndex;
		}

		/// <summary>
		/// When the collection holds root nodes, the search starts from the first root's children,
		/// so other roots are not visited. A node matches when its Tag's exact runtime type equals
		/// type (subclasses do not count) and either obj is null, meaning any node of that type, or
		/// the Tag equals obj. Otherwise its children are searched, and the first hit ends the
		/// loop. Every visited node needs a non-null Tag.
		/// </summary>
		private TreeNode FindObjectNode(TreeNodeCollection nodes, object obj, Type type) 
		{
			if ((nodes.Count > 0) && (nodes[0].Parent == null))
				nodes = nodes[0].Nodes;

			TreeNode node = null;
			for(int i = 0; (node == null) && (i < nodes.Count); i++)
			{
				if ((nodes[i].Tag.GetType() == type) && (obj != null) && (nodes[i].Tag.Equals(obj)) || 
					(obj == null) && (nodes[i].Tag.GetType() == type))
					node = nodes[i];
				else
					node = FindObjectNode(nodes[i].Nodes, obj, type);
			}

			return node;
		}

		private TreeNode FindFirstNodeOfType (TreeNodeCollection nodes, Type type)
		{
			return FindObjectNode(nodes, null, type);
		}

		/// <summary>
		/// Only descendants of the roots are tested, never the roots themselves.
		/// </summary>
		private TreeNode FindServerNode(Server server)
		{
			TreeNode node = null;

			for(int i = 0; i < _view.Nodes.Count; i++)
			{
				node = FindObjectNode(_view.Nodes[i].Nodes, server, typeof(Server));
				if(node != null) break;
			}
			
			if (node == null) throw new BadNodeException();
			return node;
		}

		private TreeNode CreateObjectNode(DatabaseObjectTypes type, object obj)
		{
			int treeImageIndex = GetDatabaseObjectImageIndex(type);

			TreeNode node = new TreeNode(GetDatabaseObjectCaption(type), treeImageIndex, treeImageIndex);
			node.Tag = obj;
			return node;
		}

        public void CreateMonitorNode(Server server)
		{
			TreeNode parentNode = FindServerNode(server);

			Monitor monitor = new Monitor(server);

			TreeNode monitorNode = CreateObjectNode(DatabaseObjectTypes.Monitor, monitor);
			TreeNode sessionsNode = CreateObjectNode(DatabaseObjectTypes.SessionList, monitor.SessionList);
			TreeNode activityNode = CreateObjectNode(DatabaseObjectTypes.Activity, monitor.Activity);
			monitorNode.Nodes.AddRange (new TreeNode[]{sessionsNode,activityNode});

            parentNode.Nodes.Add(monitorNode);
		}

		public void RefreshInstanceGroupNode(Obbetec.Manager.Forms.MainForm form, InstanceGroup instanceGroup)
		{
			TreeNode instanceGroupNode = null;

			for(int i = 0; i < _view.Nodes.Count; i++)
			{
				instanceGroupNode = FindObjectNode(_view.Nodes[i].Nodes, instanceGroup, typeof(InstanceGroup));
				if(instanceGroupNode != null) break;
			}

			if (instanceGroupNode == null) throw new BadNodeException();

			// Children are rebuilt from scratch on each refresh: one node per instance, each with
			// sessions and activity children.
			instanceGroupNode.Nodes.Clear();

			Server server = instanceGroup.Server;

			
			System.Collections.ArrayList instanceList = server.GetInstanceList();

			foreach (ServerInstance instance in instanceList)
			{
				TreeNode node = CreateObjectNode(DatabaseObjectTypes.Instance, instance);
		
				// The Instance caption is empty, so each instance node is titled with its endpoint
				// instead.
				node.Text = instance.EndPoint;
				node.ContextMenu = form.clusterInstanceContextMenu;
				SessionList sessions = new InstanceSessionList(instance);

				Activity2 activity = new InstanceActivity2(instance);

				TreeNode sessionsNode = CreateObjectNode(DatabaseObjectTypes.SessionList, sessions);
				TreeNode activityNode = CreateObjectNode(DatabaseObjectTypes.Activity, activity);
                node.Nodes.AddRange (new TreeNode[]{sessionsNode,activityNode});
				
				instanceGroupNode.Nodes.Add(node);
			}
		}
		public void CreateInstanceGroupNode(Obbetec.Manager.Forms.MainForm form, Server server)
		{
			TreeNode parentNode = FindServerNode(server);

			InstanceGroup instanceGroup = new InstanceGroup(server);

			// Created as a closed folder for its image, then retitled "Cluster".
			TreeNode instanceGroupNode = CreateObjectNode(DatabaseObjectTypes.FolderClosed, instanceGroup);
			instanceGroupNode.Text = GetDatabaseObjectCaption(DatabaseObjectTypes.InstanceGroup);
			instanceGroupNode.Tag = instanceGroup;
			instanceGroupNode.ContextMenu = form.clusterContextMenu;

			// The group node must already be in the tree, because RefreshInstanceGroupNode finds
			// it by searching from the roots.
			parentNode.Nodes.Add(instanceGroupNode);

			RefreshInstanceGroupNode(form, instanceGroup);
		}

		public void DeleteInstanceGroupNode(Server server)
		{
			TreeNode parentNode = FindServerNode(server);
			// Takes the first InstanceGroup-tagged node under the server, whichever group object
			// it holds; nothing happens when there is none.
			TreeNode groupNode = FindFirstNodeOfType(parentNode.Nodes, typeof(InstanceGroup));

			if(groupNode != null) parentNode.Nodes.Remove(groupNode);
		}
	}
}
