/*
 * Drives a looping scale along a cubic spline. Initialize turns the parameter strings into knots
 * taken relative to the target's scale at that moment and runs Spline on them. Lerp evaluates the
 * current segment and adds only the change since its previous call to TargetStatus.Scale, so scale
 * changes made elsewhere survive. The state is stored either through protobuf-net or through
 * SerializeBuffer, where reads must follow the write order.
 */
using System.IO;
using DalraDor.Status;
using ProtoBuf;
using UnityEngine;

namespace DalraDor.Motion
{
    [ProtoContract]
    public class Motion_mcspline_s : CsMotionLoop
    {
        /// <summary>
        /// Knots that Lerp searches as ascending by x[0]; y is the start-relative scale, and b, c
        /// and d are the per-axis cubic terms.
        /// </summary>
        [ProtoMember(1)] private ParamSpline[] splineData;

        /// <summary>
        /// Target scale when Initialize ran; it is subtracted from every knot after the first.
        /// </summary>
        [ProtoMember(2)] private Vector3 StartScale;

        /// <summary>
        /// Total scale offset this motion has already added to TargetStatus.Scale; it is zero
        /// before the first Lerp.
        /// </summary>
        [ProtoMember(3)] private Vector3 EndScale;

        public Motion_mcspline_s()
        {
        }

        public Motion_mcspline_s(CommonVisualStatusSet status, string[] param)
            : base(status, param)
        {
        }

        protected override void Lerp(float nowTime)
        {
            var knotCount = splineData.Length;
            // Wrapping uses the middle knot, index (knotCount-1)/2, as both the period and the offset,
            // so later loops start from that knot.
            if (nowTime >= EndTime)
            {
                nowTime = Modulo(nowTime, splineData[(knotCount - 1) / 2].x[0]);
                nowTime += splineData[(knotCount - 1) / 2].x[0];
            }

            // Stops at the first knot later than nowTime, and the index is then stepped back to
            // the segment start; with knot times 0, 2, 4 and nowTime 3 the segment is 1 and t is
            // 1.
            var i = 0;
            for (; i < splineData.Length; ++i)
            {
                if (nowTime < splineData[i].x[0])
                    break;
            }

            // Time past the last knot is clamped to that knot's time, and the last knot is
            // evaluated with t = 0.
            if (i >= splineData.Length)
            {
                i = splineData.Length;
                nowTime = splineData[splineData.Length - 1].x[0];
            }

            if (i > 0)
                i--;

            // Cubic value y + b*t + c*t^2 + d*t^3 for each axis, with t taken from the segment's
            // knot time.
            var t = nowTime - splineData[i].x[0];
            var t2 = t * t;
            var t3 = t * t * t;
            var addScale =
                new Vector3(splineData[i].y[0] + splineData[i].b[0] * t + splineData[i].c[0] * t2 + splineData[i].d[0] * t3,
                    splineData[i].y[1] + splineData[i].b[1] * t + splineData[i].c[1] * t2 + splineData[i].d[1] * t3,
                    splineData[i].y[2] + splineData[i].b[2] * t + splineData[i].c[2] * t2 + splineData[i].d[2] * t3);
            // Adds only the difference from the previous result: with 0.2 already applied and 0.5
            // computed now, Scale gains 0.3 and EndScale becomes 0.5.
            var diff = addScale - EndScale;
            TargetStatus.Scale += diff;
            EndScale += diff;
        }

        /// <summary>
        /// Fails on empty param. Knots from index 1 become offsets from StartScale, so Spline and
        /// Lerp work in start-relative terms, while knot 0 keeps what GetSplineDataForLoop gave it.
        /// </summary>
        protected override bool Initialize(string[] param)
        {
            if (param.Length == 0)
                return false;
            StartScale = TargetStatus.Scale;
            splineData = GetSplineDataForLoop(param, TargetStatus.Scale);
            for (var i = 1; i < splineData.Length; ++i)
            {
                splineData[i].y[0] -= StartScale.x;
                splineData[i].y[1] -= StartScale.y;
                splineData[i].y[2] -= StartScale.z;
            }

            Spline(ref splineData);
            // The last knot's time marks the end of the first pass, after which Lerp wraps the
            // time.
            EndTime = splineData[splineData.Length - 1].x[0];
            EndScale = Vector3.zero;

            return true;
        }

        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_mcspline_s>(stream);
        }

        /// <summary>
        /// Order is base state, StartScale, EndScale, then the knots; both readers below depend on
        /// this order.
        /// </summary>
        protected override void Serialize(File.SerializeBuffer buffer)
        {
            base.Serialize(buffer);
            buffer.Write(StartScale.ToArray());
            buffer.Write(EndScale.ToArray());
            buffer.Write(splineData);
        }

        protected override void Deserialize(File.SerializeBuffer buffer)
        {
            base.Deserialize(buffer);
            StartScale = new Vector3().FromArray(buffer.Read<float[]>());
            EndScale = new Vector3().FromArray(buffer.Read<float[]>());
            splineData = buffer.Read<ParamSpline[]>();
        }

        /// <summary>
        /// Consumes the fields in write order so the buffer stays aligned, printing the two vectors
        /// and discarding the knot array.
        /// </summary>
        protected override void DebugDeserialize(File.SerializeBuffer buffer, File.SaveDebugText text)
        {
            base.DebugDeserialize(buffer, text);
            text.Add(strStartScale + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add(strEndScale + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            buffer.Read<ParamSpline[]>();
            text.Add("spline params");
        }
    }
}
