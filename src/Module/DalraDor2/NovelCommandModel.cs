using System;
using DalraDor.Command;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// シーンの一行から作ったコマンド. 引数は作るときに読み、Action は再生するときに走る.
	/// 再生のあとは WaitStatus の待ちと ExitStatus の終わり方に従う.
	/// </summary>
	public class NovelCommandModel : CommandModel
	{
		public Action Action { get; set; }

		public WaitStatus WaitStatus { get; } = new WaitStatus();

		public ExitStatus ExitStatus { get; } = new ExitStatus();
	}
}
