/*
 * Tracks the path of scenes played so far, along with saved snapshots of script variables, so that
 * a point on the path can be matched to the snapshot taken at or before it. RouteQueue is a stack
 * of RouteNodes, each holding a scene name, its furthest step and packed (step, snapshot index)
 * entries. InitializeList holds the snapshots in the order AddInitInfo received them. The export
 * and import methods copy both lists out and in for saving.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace DalraDor
{
	public class SceneRoutePathInformation
	{
		/// <summary>
		/// Serialized with protobuf-net, where the member numbers identify the fields in saved
		/// data.
		/// </summary>
		[ProtoContract]
		public class RouteNode
		{
			[ProtoMember(1)]
			public string sceneName;//ルーティングされているスクリプト名

			[ProtoMember(2)]
			public int step;//ここまで進みました.
			
			[ProtoMember(3)]
			public List<ulong> indexInitialize;//InitializeIndexの登録情報
		}

		[ProtoContract]
		public class InitializeNode
		{
			[ProtoMember(1)]
			public string sceneName;//スクリプト名(InitializeIndexの生成)
			
			[ProtoMember(2)]
			public int step;//関数終了時点のStep.
			
			[ProtoMember(3)]
			public List<int> varInfo;//数値変数
			
			[ProtoMember(4)]
			public Dictionary<int,string> varStrInfo;//文字列変数 nullを許容する(要初期化).
		}

		//ルートへ積まれた情報編集
		private List<RouteNode> RouteQueue = new List<RouteNode>();
		private List<InitializeNode> InitializeList = new List<InitializeNode>();

		#region Dummy情報
		private const UInt64 infoError = 0x8000000080000000ul;
		#endregion

		#region Pathデータ更新

		//終点情報をアップデート実施済み.
		//このAPIをコールするタイミング
		//・Syscommandを実行する時の最初のステップ
		//・SceneInformation.Input内
		public void UpdateStep( string scene, int step )
		{
			RouteNode node = GetTopNode();
			// For the same scene, only a larger step updates the node, so step 12 after step 15
			// changes nothing.
			if (node != null && node.sceneName == scene)
			{
				// シーンが同じであれば、ステップを更新 ==step  基本的にはこっち
				if (node.step < step)
				{
					node.step = step;

					UInt64 initInfo = GetTopInitInfo();
					// A new entry is added only when a snapshot has been added since the node's
					// last entry, and it pairs that snapshot with the step reached.
					if( GetInitIndex(initInfo) != ( InitializeList.Count - 1 ) )
					{
						node.indexInitialize.Add(MakeInitInfo(step, InitializeList.Count - 1));
					}
				}
				return;
			}

			node = new RouteNode();

			node.sceneName = scene;
			node.step = step;
			node.indexInitialize = new List<UInt64>();
			// A new scene starts its entry list with the latest snapshot, or with index -1 while
			// none exist.
			node.indexInitialize.Add(MakeInitInfo(step, InitializeList.Count - 1));
			RouteQueue.Add(node);
		}

		//InitializeListへ登録情報を追加.
		//・シーン情報Saveデータをもらうとこ.
		public void AddInitInfo( string file, int step, List<int> vars, Dictionary<int,string> strvars )
		{
			InitializeNode node = new InitializeNode();
			node.sceneName = file;
			node.step = step;
			node.varInfo = vars;
			node.varStrInfo = strvars;

			// The given list and dictionary are stored as they are.
			InitializeList.Add(node);
		}

		public int GetInitInfoCount()
		{
			return InitializeList.Count;
		}

		#endregion

		#region Routeスタックと情報のやり取り

		private RouteNode GetTopNode()
		{
			if (RouteQueue.Count == 0)
			{
				return null;
			}

			int top = RouteQueue.Count - 1;

			return RouteQueue[top];
		}

		// customsaveのインポート/エクスポート

		/// <summary>
		/// ルート情報を取り出す.
		/// </summary>
		public List<RouteNode> ExportRoute()
		{
			return new List<RouteNode>(RouteQueue);
		}

		/// <summary>
		/// ルート情報を初期化
		/// </summary>
		public void InportRoute(List<RouteNode> data)
		{
			if (data != null)
			{
				this.RouteQueue.Clear();

				this.RouteQueue = new List<RouteNode>(data);
			}
		}

		/// <summary>
		/// 初期情報を取り出す.
		/// </summary>
		public List<InitializeNode> ExportInitList()
		{
			return new List<InitializeNode>(InitializeList);
		}

		/// <summary>
		/// 初期情報を初期化
		/// </summary>
		public void InportInitList(List<InitializeNode> data)
		{
			if (data != null)
			{
				this.InitializeList.Clear();

				this.InitializeList = new List<InitializeNode>(data);

				foreach (InitializeNode node in this.InitializeList)
				{
					// Entries with no string-variable map get an empty one, so readers never see
					// null there.
					if (node.varStrInfo == null)
					{
						node.varStrInfo = new Dictionary<int, string>();
					}
				}
			}
		}

		// Route対応補助

		/// <summary>
		/// インデックスでGetRoute
		/// </summary>
		public RouteNode GetRoute(int index)
		{
			if (RouteQueue.Count <= index)
			{
				return null;
			}

			// Index 0 is the newest node; an index at or past the count gives null.
			return RouteQueue[RouteQueue.Count - index - 1];
		}

		#endregion

		#region Route初期化情報の取り回しマクロ

		private int GetInitStep(UInt64 initinfo)
		{
			return (int)(initinfo >> 32);
		}

		private int GetInitIndex(UInt64 initinfo)
		{
			return (int)(initinfo & 0x00000000fffffffful);
		}

		private ulong GetTopInitInfo()
		{
			RouteNode node = GetTopNode();

			if (node == null)
			{
				return SceneRoutePathInformation.infoError;
			}

			if (node.indexInitialize.Count == 0)
			{
				return SceneRoutePathInformation.infoError;
			}

			return node.indexInitialize[node.indexInitialize.Count - 1];
		}

		private UInt64 MakeInitInfo(int step, int index)
		{
			// The step goes in the high 32 bits and the index in the low ones: step 5 with index 2
			// packs to (5 << 32) | 2. Index -1 fills the low half with ones, and GetInitIndex
			// reads it back as -1.
			return ((UInt64)((uint)step) << 32) | ((UInt64)(uint)index);
		}
		#endregion

		#region ルートパス編集

		/// <summary>
		/// routeindex,step情報を元に、initノードの逆引きを行う.
		/// </summary>
		public InitializeNode SearchInitNode( int routeindex, int step )
		{
			int searchInit = this.SearchInitNodeIndex(routeindex, step);
			if (searchInit == -1)
			{
				if (InitializeList.Count == 0)
				{
					return null;
				}
				searchInit = 0;
			}

			// 一番近い(前の)ものを拾う.
			return InitializeList[searchInit];
		}

		private int SearchInitNodeIndex( int routeindex, int step )
		{
			RouteNode route = this.GetRoute(routeindex);

			if (route.indexInitialize.Count == 0)
			{
				return -1;
			}

			// Scans from newest to oldest: with entries (10, 0) and (25, 2), step 30 finds 2, step
			// 20 finds 0, and step 5 matches none and falls back to 0.
			for (int n = route.indexInitialize.Count - 1; n >= 0; n--)
			{
				int initStep = GetInitStep(route.indexInitialize[n]);

				if (step >= initStep)
				{
					return GetInitIndex(route.indexInitialize[n]);
				}
			}

			// 一番近いものを返す.
			return 0;
		}

		/// <summary>
		/// routeindex,step情報を元に、initノードを消す.
		/// </summary>
		public void EraseInitNode( int routeindex, int step )
		{
			int searchInit = this.SearchInitNodeIndex(routeindex, step);
			// A pair recorded while InitializeList was empty: every node is later.
			if (searchInit == -1)
			{
				searchInit = 0;
			}
			if (searchInit < InitializeList.Count)
			{
				// Drops the found snapshot and every later one: index 2 out of 5 removes positions
				// 2 to 4.
				this.InitializeList.RemoveRange(searchInit, this.InitializeList.Count - searchInit);
			}
		}

		/// <summary>
		/// ルートの整理
		/// </summary>
		public void EraseRoute( int index, int step )
		{
			// The given number of newest nodes are removed, and the new top node gets the step:
			// with 5 nodes and index 2, positions 3 and 4 go and position 2 takes the step.
			index = (this.RouteQueue.Count) - index;
			if (index < this.RouteQueue.Count)
			{
				this.RouteQueue.RemoveRange(index, this.RouteQueue.Count - index);
			}
			index--;
			if (index < this.RouteQueue.Count)
			{
				this.RouteQueue[index].step = step;
			}
		}
		#endregion
	};

}
