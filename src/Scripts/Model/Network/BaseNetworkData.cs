/*
 * Base class for network data nodes that form a tree: each node keeps named child nodes and named
 * lists of child nodes. Subclasses supply their own fields through serializeSelf and
 * deserializeSelf, and create children through the two instantiate factories. Serialize walks the
 * tree into nested dictionaries and lists, and Deserialize rebuilds the tree from that same shape.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MELROREN.Model.Network
{
	public abstract class BaseNetworkData
	{
		Dictionary<string, BaseNetworkData> _children = new Dictionary<string, BaseNetworkData>();
		Dictionary<string, List<BaseNetworkData>> _childLists = new Dictionary<string, List<BaseNetworkData>>();

		protected BaseNetworkData(){}

		/// <summary>
		/// Child entries are written after serializeSelf's output, so a child stored under the same
		/// key as one of the node's own fields overwrites that field; each child list becomes a
		/// list of dictionaries.
		/// </summary>
		public Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> serializedData = serializeSelf();
			foreach (var child in _children)
			{
				serializedData[child.Key] = child.Value.Serialize();
			}

			foreach (var childList in _childLists)
			{
				List<Dictionary<string, object>> serializedList = new List<Dictionary<string,object>>();
				foreach (var child in childList.Value)
				{
					serializedList.Add(child.Serialize());
				}

				serializedData[childList.Key] = serializedList;
			}

			return serializedData;
		}

		/// <summary>
		/// Nested dictionaries become children and lists of dictionaries become child lists, each
		/// built by the subclass factory; a null from the factory skips that entry. Children
		/// already stored under keys absent from networkData are kept.
		/// </summary>
		public void Deserialize(Dictionary<string, object> networkData)
		{
			foreach (var element in networkData)
			{
				if (element.Value is Dictionary<string, object>)
				{
					var child = instantiateChild(element.Key);
					if (child != null)
					{
						child.Deserialize(element.Value as Dictionary<string, object>);
						_children[element.Key] = child;
					}
				}
				else if (element.Value is List<Dictionary<string, object>>)
				{
					// The stored list is replaced as a whole, and it ends up empty if the factory
					// returns null for every item. Only values whose runtime type is
					// List<Dictionary<string, object>> take this path; all other values are left
					// to deserializeSelf.
					var network2Children = new List<BaseNetworkData>();
					var networkDictionaries = element.Value as List<Dictionary<string, object>>;
					
					
					foreach (var networkDictionary in networkDictionaries)
					{
						var child = instantiateChildListItem(element.Key);
						if (child != null)
						{
							child.Deserialize(networkDictionary);
							network2Children.Add(child);
						}
					}
					
					_childLists[element.Key] = network2Children;
				}
			}

			// Runs last and receives the whole dictionary, nested entries included, so by then the
			// children have already been rebuilt.
			deserializeSelf(networkData);
		}
		
		protected void setChildData<T>(string name, T child) where T : BaseNetworkData
		{
			_children[name] = child;
		}
		
		/// <summary>
		/// Returns null both when no child is stored under name and when the stored child is not a
		/// T.
		/// </summary>
		protected T getChildData<T>(string name) where T : BaseNetworkData
		{
			if (!_children.ContainsKey(name))
			{
				return null;
			}
			
			return _children[name] as T;
		}
		
		protected void setChildDataList(string name, List<BaseNetworkData> children)
		{
			_childLists[name] = children;
		}
		
		protected List<BaseNetworkData> getChildDataList(string name)
		{
			if (!_childLists.ContainsKey(name))
			{
				return null;
			}
			
			return _childLists[name];
		}

		/// <summary>
		/// Copies the items into a new base-typed list and stores that copy; the caller's list is
		/// not kept, so later changes must go through the returned list.
		/// </summary>
		protected List<BaseNetworkData> setChildDataList<T>(string name, List<T> children) where T : BaseNetworkData
		{
			var castChildren = new List<BaseNetworkData>();
			foreach (var child in children)
			{
				castChildren.Add(child as BaseNetworkData);
			}

			_childLists[name] = castChildren;

			return castChildren;
		}
		
		protected List<T> getChildDataList<T>(string name) where T : BaseNetworkData
		{
			if (!_childLists.ContainsKey(name))
			{
				return null;
			}
			
			// Returns a new list on each call, so adding to it does not change the stored list;
			// items that are not a T become null.
			var result = new List<T>();
			var baseList = _childLists[name];
			foreach (var child in baseList)
			{
				result.Add(child as T);
			}
			return result;
		}

		protected abstract Dictionary<string, object> serializeSelf();

		protected abstract void deserializeSelf(Dictionary<string, object> networkData);

		protected abstract BaseNetworkData instantiateChild(string key);

		protected abstract BaseNetworkData instantiateChildListItem(string listKey);
	}
}
