// Stand-in of the UnityEngine members the mod calls, so that it builds and runs outside the engine.
// It is not UnityEngine: only plain value types and the arithmetic the mod and the stand-in host use.
namespace UnityEngine {
	public enum LogType { Log, Warning }

	public enum StackTraceLogType { None }

	public static class Application {
		public static void SetStackTraceLogType(LogType _logType, StackTraceLogType _stackTraceType) {
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float _x, float _y, float _z) {
			x = _x;
			y = _y;
			z = _z;
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float _x, float _y, float _width, float _height) {
			x = _x;
			y = _y;
			width = _width;
			height = _height;
		}

		public bool Overlaps(Rect _other) {
			return _other.x < x + width && x < _other.x + _other.width && _other.y < y + height && y < _other.y + _other.height;
		}
	}

	public struct Bounds {
		public Vector3 center, size;

		public Bounds(Vector3 _center, Vector3 _size) {
			center = _center;
			size = _size;
		}

		public Vector3 min { get { return new Vector3(center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2); } }

		public Vector3 max { get { return new Vector3(center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2); } }

		// Grows the size by _amount on each axis, half of it on each side.
		public void Expand(float _amount) {
			size = new Vector3(size.x + _amount, size.y + _amount, size.z + _amount);
		}

		public bool Contains(Vector3 _point) {
			Vector3 low = min, high = max;
			return low.x <= _point.x && _point.x <= high.x && low.y <= _point.y && _point.y <= high.y && low.z <= _point.z && _point.z <= high.z;
		}
	}

	public static class Mathf {
		public static int Min(int _a, int _b) {
			return _a < _b ? _a : _b;
		}

		public static int Max(int _a, int _b) {
			return _a > _b ? _a : _b;
		}
	}
}
