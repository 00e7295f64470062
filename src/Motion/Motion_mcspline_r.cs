/*
 * Drives a looping rotation along a cubic spline. Initialize builds the knots from the parameter
 * strings, makes them relative to the target's rotation at that moment, and then runs Spline on
 * them. Lerp evaluates the segment for the current time and adds only the change since its last
 * call to TargetStatus.Rotate, so other changes to the rotation are kept. The state is saved
 * either through protobuf-net or through SerializeBuffer, whose read order must match its write
 * order.
 */
using System.IO;
using DalraDor.Status;
using ProtoBuf;
using UnityEngine;

namespace DalraDor.Motion
{
    [ProtoContract]
    public class Motion_mcspline_r : CsMotionLoop
    {
        /// <summary>
        /// Lerp searches these knots as if they were ascending by x[0], the knot time; y holds the
        /// start-relative rotation, and b, c and d hold the per-axis cubic terms.
        /// </summary>
        [ProtoMember(1)] private ParamSpline[] splineData;

        /// <summary>
        /// Target rotation at the time Initialize ran; it is subtracted from knots 1 onward.
        /// </summary>
        [ProtoMember(2)] private Vector3 StartRotate;

        /// <summary>
        /// Offset this motion has already added to TargetStatus.Rotate, not an absolute rotation;
        /// it starts at zero.
        /// </summary>
        [ProtoMember(3)] private Vector3 EndRotate;

        public Motion_mcspline_r()
        {
        }

        public Motion_mcspline_r(CommonVisualStatusSet status, string[] param)
            : base(status, param)
        {
        }

        protected override void Lerp(float nowTime)
        {
            var knotCount = splineData.Length;
            // Once past EndTime, time is folded by Modulo against the middle knot's time, index
            // (knotCount - 1) / 2, and shifted by that time, so later loops start from that knot;
            // with 5 knots this is knot 2.
            if (nowTime >= EndTime)
            {
                nowTime = Modulo(nowTime, splineData[(knotCount - 1) / 2].x[0]);
                nowTime += splineData[(knotCount - 1) / 2].x[0];
            }

            // Finds the first knot later than nowTime, and stepping back one gives the segment
            // start; with knot times 0, 1, 2 and nowTime 1.5 the search stops at 2 and uses
            // segment 1 with t = 0.5.
            var i = 0;
            for (; i < splineData.Length; ++i)
            {
                if (nowTime < splineData[i].x[0])
                    break;
            }

            // Beyond the last knot, time is clamped to it and the last knot is used with t = 0,
            // which holds its value.
            if (i >= splineData.Length)
            {
                i = splineData.Length;
                nowTime = splineData[splineData.Length - 1].x[0];
            }

            if (i > 0)
                i--;

            // Evaluates y + b*t + c*t^2 + d*t^3 on each axis, with t measured from the segment
            // start.
            var t = nowTime - splineData[i].x[0];
            var t2 = t * t;
            var t3 = t * t * t;
            var addRot = new Vector3
                (
                    splineData[i].y[0] + splineData[i].b[0] * t + splineData[i].c[0] * t2 + splineData[i].d[0] * t3,
                    splineData[i].y[1] + splineData[i].b[1] * t + splineData[i].c[1] * t2 + splineData[i].d[1] * t3,
                    splineData[i].y[2] + splineData[i].b[2] * t + splineData[i].c[2] * t2 + splineData[i].d[2] * t3
                );
            // Applies only the change since the last call: if 10 has been applied and the spline
            // now gives 15, Rotate gains 5 and EndRotate becomes 15.
            var diff = addRot - EndRotate;
            TargetStatus.Rotate += diff;
            EndRotate += diff;
        }

        /// <summary>
        /// Empty param fails the motion. Knot 0 is left as GetSplineDataForLoop produced it, and
        /// the other knots become offsets from StartRotate before Spline runs on them.
        /// </summary>
        protected override bool Initialize(string[] param)
        {
            if (param.Length == 0)
                return false;
            StartRotate = TargetStatus.Rotate;
            splineData = GetSplineDataForLoop(param, TargetStatus.Rotate);
            for (var i = 1; i < splineData.Length; ++i)
            {
                splineData[i].y[0] -= StartRotate.x;
                splineData[i].y[1] -= StartRotate.y;
                splineData[i].y[2] -= StartRotate.z;
            }

            Spline(ref splineData);
            // The last knot's time ends the first pass; Lerp wraps any later time.
            EndTime = splineData[splineData.Length - 1].x[0];
            EndRotate = Vector3.zero;

            return true;
        }

        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_mcspline_r>(stream);
        }

        /// <summary>
        /// Writes the base state, then StartRotate, EndRotate and the knots; Deserialize and
        /// DebugDeserialize read them in this order.
        /// </summary>
        protected override void Serialize(File.SerializeBuffer buffer)
        {
            base.Serialize(buffer);
            buffer.Write(StartRotate.ToArray());
            buffer.Write(EndRotate.ToArray());
            buffer.Write(splineData);
        }

        protected override void Deserialize(File.SerializeBuffer buffer)
        {
            base.Deserialize(buffer);
            StartRotate = new Vector3().FromArray(buffer.Read<float[]>());
            EndRotate = new Vector3().FromArray(buffer.Read<float[]>());
            splineData = buffer.Read<ParamSpline[]>();
        }

        /// <summary>
        /// Reads the same fields as Deserialize to keep the buffer position in step, but shows only
        /// the two vectors and skips the knot contents.
        /// </summary>
        protected override void DebugDeserialize(File.SerializeBuffer buffer, File.SaveDebugText text)
        {
            base.DebugDeserialize(buffer, text);
            text.Add(strStartRotate + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add(strEndRotate + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            buffer.Read<ParamSpline[]>();
            text.Add("spline params");
        }
    }
}
