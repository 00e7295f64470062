/*
 * Holds an ordered list of motions for one target, builds them through the shared MotionTable from
 * status sets and string parameters, and advances them together through Update. New motions go
 * either to the end or to the front, and Remove and Clear dispose whatever they drop. Completion
 * is read from the motions themselves: IsTerminate asks whether every motion has finished, while
 * the private flag set by Terminate is only a stop request passed down into each motion's Update.
 * ClearTerminateFlag resets that request, IsReset and each motion's own flag before the player is
 * run again.
 */
using System.Collections.Generic;
using DalraDor.Status;

namespace DalraDor.Motion
{
    public class MotionPlayer
    {
        /// <summary>
        /// Stop request set by Terminate and handed to each motion's Update; IsTerminate does not
        /// return this field.
        /// </summary>
        private bool isTerminate;
        /// <summary>
        /// True after construction or Clear, or when copied from a reset player; only
        /// ClearTerminateFlag sets it false.
        /// </summary>
        public bool IsReset { get; private set; }

        /// <summary>
        /// Computed from the motions rather than the stored field: true when none is unfinished,
        /// which includes an empty list. The private setter writes the stop-request field.
        /// </summary>
        public bool IsTerminate
        {
            get { return CheckTerminate(); }
            private set { isTerminate = value; }
        }

        /// <summary>
        /// Like IsTerminate, but only Fix and Replace motions are checked, so an unfinished
        /// Continue or Loop motion does not make it false.
        /// </summary>
        public bool IsTerminateOneshot
        {
            get { return CheckTerminateOneshot(); }
        }

        /// <summary>
        /// True when at least one Continue or Loop motion is in the list, whether or not it has
        /// finished.
        /// </summary>
        public bool IsIncludeContinuation
        {
            get { return CheckIncludeContinuation(); }
        }


        public int MotionCount
        {
            get { return MotionList.Count; }
        }

        /// <summary>
        /// Returns false and adds nothing when the table builds no motion from param; otherwise the
        /// motion is appended.
        /// </summary>
        public bool SetGraphicMotion(CommonVisualStatusSet visualStatus, string[] param)
        {
            var motion = SingletonClass<MotionTable>.Instance.CreateGraphicMotion(visualStatus, param);
            if (motion == null)
                return false;
            Add(motion);
            return true;
        }

        public bool SetPlaneMotion(CommonVisualStatusSet visualStatus, string[] param)
        {
            var motion = SingletonClass<MotionTable>.Instance.CreatePlaneMotion(visualStatus, param);
            if (motion == null)
                return false;
            Add(motion);
            return true;
        }

        public bool SetSoundMotion(SoundStatusSet soundStatus, string[] param)
        {
            var motion = SingletonClass<MotionTable>.Instance.CreateSoundMotion(soundStatus, param);
            if (motion == null)
                return false;
            Add(motion);
            return true;
        }

        /// <summary>
        /// Same as SetGraphicMotion, except the motion goes to index 0, ahead of the existing ones
        /// in update order.
        /// </summary>
        public bool InsertTopGraphicMotion(CommonVisualStatusSet visualStatus, string[] param)
        {
            var motion = SingletonClass<MotionTable>.Instance.CreateGraphicMotion(visualStatus, param);
            if (motion == null)
                return false;
            InsertTop(motion);
            return true;
        }

        public bool InsertTopPlaneMotion(CommonVisualStatusSet visualStatus, string[] param)
        {
            var motion = SingletonClass<MotionTable>.Instance.CreatePlaneMotion(visualStatus, param);
            if (motion == null)
                return false;
            InsertTop(motion);
            return true;
        }

        public bool InsertTopSoundMotion(SoundStatusSet soundStatus, string[] param)
        {
            var motion = SingletonClass<MotionTable>.Instance.CreateSoundMotion(soundStatus, param);
            if (motion == null)
                return false;
            InsertTop(motion);
            return true;
        }

        /// <summary>
        /// Public and mutable; the order of this list is the order in which Update advances the
        /// motions.
        /// </summary>
        public List<CsMotion> MotionList = new List<CsMotion>();

        public MotionPlayer()
        {
            IsReset = true;
            IsTerminate = false;
        }

        public void Add(CsMotion motion)
        {
            MotionList.Add(motion);
        }

        public void AddRange(IList<CsMotion> motions)
        {
            MotionList.AddRange(motions);
        }

        private void InsertTop(CsMotion motion)
        {
            MotionList.Insert(0, motion);
        }
        
        /// <summary>
        /// Iterates over a snapshot because Remove changes MotionList; every motion is disposed
        /// before the flags return to their fresh state.
        /// </summary>
        public void Clear()
        {
            foreach (var m in MotionList.ToArray())
                Remove(m);
            IsReset = true;
            IsTerminate = false;
        }

        /// <summary>
        /// A motion that is not in the list is ignored, so removing it twice does not dispose it
        /// twice.
        /// </summary>
        public void Remove(CsMotion motion)
        {
            if (!MotionList.Contains(motion))
                return;
            motion.Dispose();
            MotionList.Remove(motion);
        }

        public void Terminate()
        {
            IsTerminate = true;
        }

        private bool CheckTerminate()
        {
            foreach (var m in MotionList)
            {
                if (!m.IsTerminate)
                    return false;
            }

            return true;
        }

        private bool CheckTerminateOneshot()
        {
            foreach (var m in MotionList)
            {
                if (m.Type == CsMotion.MotionType.Fix || m.Type == CsMotion.MotionType.Replace)
                {
                    if (!m.IsTerminate)
                        return false;
                }
            }

            return true;
        }

        private bool CheckIncludeContinuation()
        {
            foreach (var m in MotionList)
            {
                if (m.Type == CsMotion.MotionType.Continue || m.Type == CsMotion.MotionType.Loop)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false for an empty list. Finished motions are skipped, and a motion whose Update
        /// returns false is disposed but stays in the list. The result is true when at least one
        /// motion is still running after this step; for example, one running and one ending motion
        /// give true.
        /// </summary>
        public bool Update(float timeSecond)
        {
            if (MotionList.Count == 0)
                return false;
            var terminate = true;
            foreach (var m in MotionList)
            {
                if (m.IsTerminate) continue;
                if (!m.Update(timeSecond, isTerminate))
                    m.Dispose();
                else
                    terminate = false;
            }

            return !terminate;
        }

        /// <summary>
        /// Disposes and drops the current motions, then takes src's motion references and flags;
        /// src keeps its own list, so both players hold the same motion objects.
        /// </summary>
        public void Copy(MotionPlayer src)
        {
            foreach (var m in MotionList.ToArray())
                Remove(m);
            MotionList.AddRange(src.MotionList);
            IsReset = src.IsReset;
            isTerminate = src.isTerminate;
        }

        /// <summary>
        /// Prepares the player for another run by clearing the reset and stop flags and each
        /// motion's own terminate flag; the list itself is left unchanged.
        /// </summary>
        public void ClearTerminateFlag()
        {
            IsReset = false;
            isTerminate = false;
            foreach (var m in MotionList)
                m.ClearTerminateFlag();
        }
    }
}
