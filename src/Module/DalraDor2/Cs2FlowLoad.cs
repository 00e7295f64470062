/*
 * Fades a black top mask and loads a save slot, as a small state machine. Load runs FadeOut, Load,
 * FadeIn, Exit. LoadNoFade starts at Load and hides the mask instead of fading. StartLoad starts
 * at FadeIn. The fade stages share passTime, which is reset between them. Exit pops this flow and
 * then every flow above the Scene flow.
 */
using UnityEngine;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// ロードのフロー. Load は上のマスクで黒へフェードしてからスロット Cs2Data.loadDataNo を読み、
	/// 戻す. LoadNoFade は読むだけ (マスクは消す). StartLoad は出ているマスクを消すフェードだけ.
	/// </summary>
	internal class Cs2FlowLoad : Cs2FlowBase
	{
		private enum LocalFlow
		{
			FadeOut,	// 黒へ
			Load,		// スロットを読む
			FadeIn,		// 黒から
			Exit,		// 外れる
		}

		private const float fadeTime = 0.5f;

		private LocalFlow localFlow;
		private float passTime;
		private CsColorPlane topMask;

		public Cs2FlowLoad(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
			topMask = cs2Data.planeTopMask;
			switch (flow)
			{
				case Cs2FlowManager.Flow.Load:			localFlow = LocalFlow.FadeOut; break;
				case Cs2FlowManager.Flow.LoadNoFade:	localFlow = LocalFlow.Load; break;
				// Covers StartLoad: it only fades out a mask that is already showing.
				default:								localFlow = LocalFlow.FadeIn; break;
			}
		}

		public override void Exec(float deltaTime)
		{
			switch (localFlow)
			{
				case LocalFlow.FadeOut:
					passTime += deltaTime;
					topMask.SetStatusDisplay(true);
					// Alpha ramps from 0 to 255 over fadeTime. For example, passTime 0.25 gives
					// Lerp 127.5, which the byte cast makes 127. Lerp clamps t, so a long frame
					// stops at 255.
					topMask.SetStatusColor(new Color32(0, 0, 0, (byte)Mathf.Lerp(0, 255, passTime / fadeTime)));
					if (passTime >= fadeTime)
					{
						// Reset so that FadeIn ramps from zero.
						passTime = 0f;
						localFlow = LocalFlow.Load;
					}
					break;

				case LocalFlow.Load:
					// A failed read only logs a warning. The flow still goes on, so the mask is
					// faded or hidden either way.
					if (Module.ModuleDalraDor2.DalraDor2.LoadData(cs2Data.loadDataNo))
					{
						cs2Data.OnAfterLoad();
						cs2Player.Load(cs2Player.parentTask);
					}
					else
					{
						Debug.LogWarning("load : no data " + cs2Data.loadDataNo);
					}
					// LoadNoFade hides the mask at once, whether or not it was shown.
					if (Flow == Cs2FlowManager.Flow.LoadNoFade)
					{
						topMask.SetStatusDisplay(false);
						localFlow = LocalFlow.Exit;
					}
					else
					{
						localFlow = LocalFlow.FadeIn;
					}
					break;

				case LocalFlow.FadeIn:
					// When no mask is showing, for example StartLoad with nothing on screen, the
					// flow goes straight to Exit.
					if (!topMask.Status.IsDisplay)
					{
						localFlow = LocalFlow.Exit;
						break;
					}
					passTime += deltaTime;
					// Mirror of the fade-out: alpha falls from 255 to 0 over fadeTime.
					topMask.SetStatusColor(new Color32(0, 0, 0, (byte)(255 - Mathf.Lerp(0, 255, passTime / fadeTime))));
					if (passTime >= fadeTime)
					{
						topMask.SetStatusDisplay(false);
						localFlow = LocalFlow.Exit;
					}
					break;

				case LocalFlow.Exit:
					// 読んだ位置からシーンを進める (選択肢などの上のフローは外す)
					flowManager.PopFlow();
					// Stops at a Scene flow, or when one flow is left, so the bottom of the stack
					// is never popped here.
					while (flowManager.GetFlowStackCount() > 1 && flowManager.GetCurrentFlow() != Cs2FlowManager.Flow.Scene)
					{
						flowManager.PopFlow();
					}
					break;
			}
		}
	}
}
