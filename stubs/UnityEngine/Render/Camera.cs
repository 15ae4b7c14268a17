// Stand-in for Unity's engine (UnityEngine): Camera, drawing nothing but computing its view, projection and screen/viewport/world conversions for real.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
		Rect viewRect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// Only SetupCurrent sets this in this stub, which renders nothing, so it stays null unless
		/// it is called; in Unity the engine also sets it to the camera that is rendering.
		/// </summary>
		public static Camera current { get; private set; }
		public static void SetupCurrent(Camera cur) { current = cur; }

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) list.Add(c);
				return list.OrderBy(c => c.depth).ToArray();
			}
		}

		public Rect rect
		{
			get { return viewRect; }
			set
			{
				float x0 = Mathf.Clamp01(value.xMin), y0 = Mathf.Clamp01(value.yMin);
				viewRect = Rect.MinMaxRect(x0, y0, Mathf.Clamp(value.xMax, x0, 1f), Mathf.Clamp(value.yMax, y0, 1f));
			}
		}
		public Rect pixelRect
		{
			get
			{
				float w = Screen.width, h = Screen.height;
				return new Rect(viewRect.x * w, viewRect.y * h, viewRect.width * w, viewRect.height * h);
			}
		}
		/// <summary>
		/// Aspect can only be read here and is always worked out from pixelRect, giving 1 when the
		/// height is zero; Unity also lets it be set.
		/// </summary>
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		// View space looks down -z, as in OpenGL.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float w = orthographicSize * aspect;
				return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
			}
		}

		// Viewport: (0,0) bottom left to (1,1) top right of the camera's rect; z is the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w != 0f ? clip.w : 1f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 near, far;
			Unproject(position, out near, out far);
			// The point on the line through the near and far points, at distance z in front of the camera.
			Matrix4x4 view = worldToCameraMatrix;
			float zn = -view.MultiplyPoint3x4(near).z, zf = -view.MultiplyPoint3x4(far).z;
			float t = zf != zn ? (position.z - zn) / (zf - zn) : 0f;
			return Vector3.LerpUnclamped(near, far, t);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// A ray from the near plane through the point.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near, far;
			Unproject(position, out near, out far);
			return new Ray(near, far - near);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		void Unproject(Vector3 viewport, out Vector3 near, out Vector3 far)
		{
			Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
			float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
			near = inv.MultiplyPoint(new Vector3(x, y, -1f));
			far = inv.MultiplyPoint(new Vector3(x, y, 1f));
		}

	}
}
