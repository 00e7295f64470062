using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Plane that shows a movie: one object, centred on the plane's position, playing the MOVIE
	/// file through its PlaneVideoGameObject.
	/// </summary>
	public class CsVideoPlane : CsPlaneBase
	{
		public PlaneVideoGameObject PlaneVideoGameObject { get; private set; }

		public CsVideoPlane()
		{
			LayerType = LayerType.VideoPlane;
			LayerId = new CsLayerId(this);
			VisualStatusSet.Clear();

			BaseGameObject = new GameObject();
			PlaneVideoGameObject = BaseGameObject.AddComponent<PlaneVideoGameObject>();
			PlaneVideoGameObject.Initialize(this);
		}

		~CsVideoPlane()
		{
			FinalizeQueue.Add(Dispose);
		}

		public override void Dispose()
		{
			if (!isDispose && PlaneVideoGameObject != null)
			{
				// Stops the movie and destroys BaseGameObject with it.
				PlaneVideoGameObject.Dispose();
				PlaneVideoGameObject = null;
				BaseGameObject = null;
			}
			base.Dispose();
		}

		protected override void UpdateObjectName(string name)
		{
			PlaneVideoGameObject?.SetName();
		}

		protected override void OnChangeParent(CsLayerBase parentLayer)
		{
			base.OnChangeParent(parentLayer);
			PlaneVideoGameObject?.SetHierarchy();
		}

		/// <summary>
		/// Opens a MOVIE file; false when it cannot be read.
		/// </summary>
		public bool ReadVideo(string file)
		{
			return PlaneVideoGameObject.ReadVideo(file);
		}

		/// <summary>
		/// count 0 plays for ever, n plays n times.
		/// </summary>
		public void PlayVideo(int count)
		{
			PlaneVideoGameObject.PlayVideo(count);
		}

		public void StopVideo()
		{
			PlaneVideoGameObject.StopVideo();
		}

		public void SetVolume(float volume)
		{
			PlaneVideoGameObject.SetVolume(volume);
		}

		public override void SetBlendMode(BlendMode mode)
		{
			base.SetBlendMode(mode);
			PlaneVideoGameObject?.SetBlendMode(mode);
		}

		public override void UpdateStatus()
		{
			if (isDispose)
			{
				return;
			}
			var status = Status;

			var transform = BaseGameObject.transform;
			var resolutionOffset = (Vector3)SystemData.Instance.ResolutionOffset;
			transform.localPosition = (status.Position + status.Shift - status.Anchor).FlipY() + resolutionOffset;
			transform.rotation = status.Quaternion;
			transform.localScale = status.Scale;

			Color32 color;
			if (VisualStatusSet.GetUpdateColor(out color))
			{
				PlaneVideoGameObject.SetColor(color);
			}

			base.UpdateStatus();
		}
	}
}
