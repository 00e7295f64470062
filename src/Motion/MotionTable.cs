using System;
using System.Collections.Generic;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// Makes a motion from a motion line: param[0] names the motion, the rest are its
	/// parameters. Planes and relative statuses take the graphic motions and those that turn
	/// and scale; sounds have their own. An unknown name makes no motion.
	/// </summary>
	public class MotionTable
	{
		private delegate CsMotion VisualMotion(CommonVisualStatusSet status, string[] param);
		private delegate CsMotion SoundMotion(SoundStatusSet status, string[] param);

		private readonly Dictionary<string, VisualMotion> graphicTable;
		private readonly Dictionary<string, VisualMotion> planeTable;
		private readonly Dictionary<string, SoundMotion> soundTable;

		public MotionTable()
		{
			graphicTable = new Dictionary<string, VisualMotion>
			{
				// Lines that set a value at once are the timed motion with a time of 0, applied
				// as it is made (Applied).
				{ "pos", (s, p) => Applied(new Motion_move(s, AtOnce(p))) },
				{ "base", (s, p) => Applied(new Motion_mbase(s, AtOnce(p))) },
				{ "pri", (s, p) => Applied(new Motion_mbase(s, AtOnce("", "", p.Length > 0 ? p[0] : ""))) },
				{ "scale", (s, p) => Applied(new Motion_mscale(s, AtOnce(p))) },
				{ "blend", (s, p) => Applied(new Motion_fade(s, AtOnce(p))) },
				{ "color", (s, p) => Applied(new Motion_cfade(s, AtOnce(p))) },
				{ "disp", (s, p) => Applied(new Motion_disp(s, AtOnce(p))) },
				{ "shift", (s, p) => Applied(new Motion_shift(s, AtOnce(p))) },
				// "vram" (FeScript) is left out: no status holds a place in the VRAM.
				{ "move", (s, p) => new Motion_move(s, p) },
				{ "fade", (s, p) => new Motion_fade(s, p) },
				{ "cfade", (s, p) => new Motion_cfade(s, p) },
				{ "fade2", (s, p) => new Motion_fade2(s, p) },
				{ "amove1", (s, p) => new Motion_amovefs(s, p) },
				{ "amove2", (s, p) => new Motion_amovesf(s, p) },
				{ "amove3", (s, p) => new Motion_amovess(s, p) },
				{ "arc", (s, p) => new Motion_arc(s, p) },
				{ "quake", (s, p) => new Motion_quake(s, p) },
				{ "shake", (s, p) => new Motion_shake(s, p) },
				{ "spline", (s, p) => new Motion_spline(s, p) },
				{ "mcquake", (s, p) => new Motion_mcquake(s, p) },
				{ "mcshake", (s, p) => new Motion_mcshake(s, p) },
				{ "mcspline", (s, p) => new Motion_mcspline(s, p) },
				{ "mcmovest", (s, p) => new Motion_mcmovest(s, p) },
				{ "mcmove", (s, p) => new Motion_mcmove(s, p) },
				{ "mcfade", (s, p) => new Motion_mcfade(s, p) },
				{ "mcarc", (s, p) => new Motion_mcarc(s, p) },
				// "mcdisp" is left out: nothing shows what a looping display flag takes.
				{ "m2arc", (s, p) => new Motion_m2arc(s, p) },
				{ "m2move", (s, p) => new Motion_m2move(s, p) },
				{ "m2fade", (s, p) => new Motion_m2fade(s, p) },
				{ "m2quake", (s, p) => new Motion_m2quake(s, p) },
				{ "m2spline", (s, p) => new Motion_m2spline(s, p) },
				{ "m2splinep", (s, p) => new Motion_m2splinep(s, p) },
				{ "m2shake", (s, p) => new Motion_m2shake(s, p) },
				{ "m2amove1", (s, p) => new Motion_m2amovefs(s, p) },
				{ "m2amove2", (s, p) => new Motion_m2amovesf(s, p) },
				{ "m2amove3", (s, p) => new Motion_m2amovess(s, p) },
				{ "m2amove1p", (s, p) => new Motion_m2amovefsp(s, p) },
				{ "m2amove2p", (s, p) => new Motion_m2amovesfp(s, p) },
				{ "m2amove3p", (s, p) => new Motion_m2amovessp(s, p) },
			};

			planeTable = new Dictionary<string, VisualMotion>(graphicTable)
			{
				{ "rot", (s, p) => Applied(new Motion_mrot(s, AtOnce(p))) },
				{ "mscale", (s, p) => new Motion_mscale(s, p) },
				{ "mrot", (s, p) => new Motion_mrot(s, p) },
				{ "spline_s", (s, p) => new Motion_spline_s(s, p) },
				{ "spline_r", (s, p) => new Motion_spline_r(s, p) },
				{ "pend", (s, p) => new Motion_pend(s, p) },
				{ "ascale1", (s, p) => new Motion_ascalefs(s, p) },
				{ "ascale2", (s, p) => new Motion_ascalesf(s, p) },
				{ "ascale3", (s, p) => new Motion_ascaless(s, p) },
				{ "arot1", (s, p) => new Motion_arotfs(s, p) },
				{ "arot2", (s, p) => new Motion_arotsf(s, p) },
				{ "arot3", (s, p) => new Motion_arotss(s, p) },
				{ "mcrot", (s, p) => new Motion_mcrot(s, p) },
				{ "mcscalecos", (s, p) => new Motion_mcscalecos(s, p) },
				{ "mcscalesin", (s, p) => new Motion_mcscalesin(s, p) },
				{ "mcscale", (s, p) => new Motion_mcscale(s, p) },
				{ "mccfade", (s, p) => new Motion_mccfade(s, p) },
				{ "mcspline_r", (s, p) => new Motion_mcspline_r(s, p) },
				{ "mcspline_s", (s, p) => new Motion_mcspline_s(s, p) },
				{ "mcpend", (s, p) => new Motion_mcpend(s, p) },
				{ "m2spline_s", (s, p) => new Motion_m2spline_s(s, p) },
				{ "m2spline_r", (s, p) => new Motion_m2spline_r(s, p) },
				{ "m2pend", (s, p) => new Motion_m2pend(s, p) },
				{ "m2cfade", (s, p) => new Motion_m2cfade(s, p) },
				{ "m2scale", (s, p) => new Motion_m2scale(s, p) },
				{ "m2rot", (s, p) => new Motion_m2rot(s, p) },
				// "m2rotc" is left out: nothing shows what its "c" adds to m2rot.
				{ "m2ascale1", (s, p) => new Motion_m2ascalefs(s, p) },
				{ "m2ascale2", (s, p) => new Motion_m2ascalesf(s, p) },
				{ "m2ascale3", (s, p) => new Motion_m2ascaless(s, p) },
				{ "m2ascale1p", (s, p) => new Motion_m2ascalefsp(s, p) },
				{ "m2ascale2p", (s, p) => new Motion_m2ascalesfp(s, p) },
				{ "m2ascale3p", (s, p) => new Motion_m2ascalessp(s, p) },
			};

			soundTable = new Dictionary<string, SoundMotion>
			{
				{ "vol", (s, p) => new SoundMotion_blend(s, p) },
				{ "fade", (s, p) => new SoundMotion_fade(s, p) },
				{ "end", (s, p) => new SoundMotion_end(s, p) },
			};
		}

		public CsMotion CreateGraphicMotion(CommonVisualStatusSet status, string[] param)
		{
			VisualMotion create;
			return param != null && param.Length > 0 && graphicTable.TryGetValue(param[0], out create) ? create(status, Parameters(param)) : null;
		}

		public CsMotion CreatePlaneMotion(CommonVisualStatusSet status, string[] param)
		{
			VisualMotion create;
			return param != null && param.Length > 0 && planeTable.TryGetValue(param[0], out create) ? create(status, Parameters(param)) : null;
		}

		public CsMotion CreateSoundMotion(SoundStatusSet status, string[] param)
		{
			SoundMotion create;
			return param != null && param.Length > 0 && soundTable.TryGetValue(param[0], out create) ? create(status, Parameters(param)) : null;
		}

		/// <summary>
		/// The parameters after the motion name.
		/// </summary>
		private static string[] Parameters(string[] param)
		{
			var rest = new string[param.Length - 1];
			Array.Copy(param, 1, rest, 0, rest.Length);
			return rest;
		}

		/// <summary>
		/// Applies a motion of time 0 as it is made, so that a motion made on the next line of
		/// the same frame (one-shots capture their start at creation) starts from its value. Its
		/// next update ends it.
		/// </summary>
		private static CsMotion Applied(CsMotion motion)
		{
			if (!motion.IsTerminate)
				motion.Update(0f);
			return motion;
		}

		/// <summary>
		/// The parameters of a timed motion with a time of 0.
		/// </summary>
		private static string[] AtOnce(params string[] param)
		{
			var timed = new string[param.Length + 1];
			timed[0] = "0";
			param.CopyTo(timed, 1);
			return timed;
		}
	}
}
