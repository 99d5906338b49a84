// Stand-in for TouchScript (multi-touch input plug-in): the host feeds touches through
// TouchManager.Instance.BeginTouch / MoveTouch / EndTouch; each raises its event at once.
using System;
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Events;
using TouchScript.Layers;

namespace TouchScript
{
	public class TouchPoint
	{
		public int Id { get; internal set; }
		public Vector2 Position { get; internal set; }
		public Vector2 PreviousPosition { get; internal set; }
		public TouchLayer Layer { get; internal set; }
	}

	public class TouchManager : MonoBehaviour
	{
		static TouchManager instance;

		public static TouchManager Instance
		{
			get
			{
				if (!instance)
				{
					GameObject Obj = new GameObject("TouchManager");
					DontDestroyOnLoad(Obj);
					instance = Obj.AddComponent<TouchManager>();
				}
				return instance;
			}
		}

		internal static TouchManager Current { get { return instance; } }

		public event EventHandler<TouchEventArgs> TouchesBegan;
		public event EventHandler<TouchEventArgs> TouchesMoved;
		public event EventHandler<TouchEventArgs> TouchesEnded;
		/// <summary>
		/// Never raised by this stub, which has no call that cancels a touch.
		/// </summary>
		public event EventHandler<TouchEventArgs> TouchesCancelled;

		Dictionary<int, TouchPoint> Touches = new Dictionary<int, TouchPoint>();
		int NextId;

		public int BeginTouch(Vector2 Position)
		{
			TouchPoint Point = new TouchPoint { Id = NextId++, Position = Position, PreviousPosition = Position, Layer = FindLayer(Position) };
			Touches[Point.Id] = Point;
			Raise(TouchesBegan, Point);
			return Point.Id;
		}

		public void MoveTouch(int Id, Vector2 Position)
		{
			TouchPoint Point;
			if (Touches.TryGetValue(Id, out Point))
			{
				Point.PreviousPosition = Point.Position;
				Point.Position = Position;
				Raise(TouchesMoved, Point);
			}
		}

		public void EndTouch(int Id)
		{
			TouchPoint Point;
			if (Touches.TryGetValue(Id, out Point))
			{
				Touches.Remove(Id);
				Raise(TouchesEnded, Point);
			}
		}

		void Raise(EventHandler<TouchEventArgs> Handler, TouchPoint Point)
		{
			if (Handler != null)
			{
				// Each event carries a single point in this stub; TouchScript gathers the touches
				// of a frame into one event.
				Handler(this, new TouchEventArgs(new List<TouchPoint> { Point }));
			}
		}

		// The first enabled layer whose camera's screen rect holds the point.
		static TouchLayer FindLayer(Vector2 Position)
		{
			foreach (TouchLayer Layer in FindObjectsOfType(typeof(TouchLayer)))
			{
				Camera Cam = Layer.Camera;
				if (Layer.enabled && Cam)
				{
					Rect Area = Cam.pixelRect;
					if (Position.x >= Area.xMin && Position.x < Area.xMax && Position.y >= Area.yMin && Position.y < Area.yMax)
					{
						return Layer;
					}
				}
			}
			return null;
		}
	}
}

namespace TouchScript.Events
{
	public class TouchEventArgs : EventArgs
	{
		public IList<TouchPoint> TouchPoints { get; private set; }

		public TouchEventArgs(IList<TouchPoint> Points)
		{
			TouchPoints = Points;
		}
	}
}

namespace TouchScript.Hit
{
	// Only the namespace is imported by the game.
	public interface ITouchHit
	{
	}
}

namespace TouchScript.Layers
{
	public class TouchLayer : MonoBehaviour
	{
		public virtual Camera Camera { get { return camera; } }
	}

	public class CameraLayer : TouchLayer
	{
		/// <summary>
		/// LayerMask is not read by this stub, where FindLayer picks a layer by its camera's screen
		/// rect alone; TouchScript's CameraLayer raycasts into the scene with it.
		/// </summary>
		public LayerMask LayerMask;
	}
}

namespace TouchScript.Gestures
{
	public class MetaGestureEventArgs : EventArgs
	{
		public TouchPoint Point { get; private set; }

		public MetaGestureEventArgs(TouchPoint Point)
		{
			this.Point = Point;
		}
	}

	// Takes the touches whose layer sits on this object or below it.
	public class MetaGesture : MonoBehaviour
	{
		public event EventHandler<MetaGestureEventArgs> TouchPointBegan;
		public event EventHandler<MetaGestureEventArgs> TouchPointMoved;
		public event EventHandler<MetaGestureEventArgs> TouchPointEnded;

		List<TouchPoint> activeTouches = new List<TouchPoint>();
		public IList<TouchPoint> ActiveTouches { get { return activeTouches; } }

		void Awake()
		{
			TouchManager.Instance.TouchesBegan += OnBegan;
			TouchManager.Instance.TouchesMoved += OnMoved;
			TouchManager.Instance.TouchesEnded += OnEnded;
			TouchManager.Instance.TouchesCancelled += OnEnded;
		}

		void OnDestroy()
		{
			if (TouchManager.Current)
			{
				TouchManager.Current.TouchesBegan -= OnBegan;
				TouchManager.Current.TouchesMoved -= OnMoved;
				TouchManager.Current.TouchesEnded -= OnEnded;
				TouchManager.Current.TouchesCancelled -= OnEnded;
			}
		}

		void OnBegan(object Sender, TouchEventArgs e)
		{
			foreach (TouchPoint Point in e.TouchPoints)
			{
				if (enabled && Point.Layer && Point.Layer.transform.IsChildOf(transform))
				{
					activeTouches.Add(Point);
					Raise(TouchPointBegan, Point);
				}
			}
		}

		void OnMoved(object Sender, TouchEventArgs e)
		{
			foreach (TouchPoint Point in e.TouchPoints)
			{
				if (activeTouches.Contains(Point))
				{
					Raise(TouchPointMoved, Point);
				}
			}
		}

		void OnEnded(object Sender, TouchEventArgs e)
		{
			foreach (TouchPoint Point in e.TouchPoints)
			{
				if (activeTouches.Remove(Point))
				{
					Raise(TouchPointEnded, Point);
				}
			}
		}

		void Raise(EventHandler<MetaGestureEventArgs> Handler, TouchPoint Point)
		{
			if (Handler != null)
			{
				Handler(this, new MetaGestureEventArgs(Point));
			}
		}
	}
}

namespace TouchScript.Clusters
{
	public static class Clusters
	{
		public static Vector2 Get2DCenterPosition(IList<TouchPoint> Touches)
		{
			Vector2 Sum = Vector2.zero;
			foreach (TouchPoint Point in Touches)
			{
				Sum += Point.Position;
			}
			return Touches.Count > 0 ? Sum / Touches.Count : Sum;
		}

		public static Vector2 GetPrevious2DCenterPosition(IList<TouchPoint> Touches)
		{
			Vector2 Sum = Vector2.zero;
			foreach (TouchPoint Point in Touches)
			{
				Sum += Point.PreviousPosition;
			}
			return Touches.Count > 0 ? Sum / Touches.Count : Sum;
		}
	}
}
