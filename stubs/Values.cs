// Plain stand-in for Unity's value types and math helpers (Vector2, Vector3, Quaternion, Color,
// Mathf, Random), written from the game's callers.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float _x, float _y) { x = _x; y = _y; }

        public static Vector2 zero => new Vector2(0, 0);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);

        public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t) { _t = Mathf.Clamp01(_t); return _a + (_b - _a) * _t; }

        public static Vector2 operator +(Vector2 _a, Vector2 _b) => new Vector2(_a.x + _b.x, _a.y + _b.y);
        public static Vector2 operator -(Vector2 _a, Vector2 _b) => new Vector2(_a.x - _b.x, _a.y - _b.y);
        public static Vector2 operator *(Vector2 _a, float _f) => new Vector2(_a.x * _f, _a.y * _f);
        public static bool operator ==(Vector2 _a, Vector2 _b) => (_a - _b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 _a, Vector2 _b) => !(_a == _b);
        public static implicit operator Vector3(Vector2 _v) => new Vector3(_v.x, _v.y, 0);
        public static implicit operator Vector2(Vector3 _v) => new Vector2(_v.x, _v.y);

        public override bool Equals(object _o) => _o is Vector2 v && x == v.x && y == v.y;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => string.Format("({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Normalize() { this = normalized; }

        public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) { _t = Mathf.Clamp01(_t); return _a + (_b - _a) * _t; }
        public static float Distance(Vector3 _a, Vector3 _b) => (_a - _b).magnitude;
        public static Vector3 Scale(Vector3 _a, Vector3 _b) => new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z);
        public static Vector3 Cross(Vector3 _a, Vector3 _b) => new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x);

        public static Vector3 MoveTowards(Vector3 _from, Vector3 _to, float _maxDelta)
        {
            Vector3 d = _to - _from;
            float m = d.magnitude;
            return m <= _maxDelta || m == 0 ? _to : _from + d / m * _maxDelta;
        }

        public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
        public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
        public static Vector3 operator -(Vector3 _a) => new Vector3(-_a.x, -_a.y, -_a.z);
        public static Vector3 operator *(Vector3 _a, float _f) => new Vector3(_a.x * _f, _a.y * _f, _a.z * _f);
        public static Vector3 operator *(float _f, Vector3 _a) => _a * _f;
        public static Vector3 operator /(Vector3 _a, float _f) => new Vector3(_a.x / _f, _a.y / _f, _a.z / _f);
        public static bool operator ==(Vector3 _a, Vector3 _b) => (_a - _b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 _a, Vector3 _b) => !(_a == _b);

        public override bool Equals(object _o) => _o is Vector3 v && x == v.x && y == v.y && z == v.z;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    /// <summary>
    /// Unit rotation; Euler angles in degrees, applied Z, then X, then Y as Unity does.
    /// </summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float _angle, Vector3 _axis)
        {
            Vector3 n = _axis.normalized;
            float h = _angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
        }

        public static Quaternion Euler(float _x, float _y, float _z) =>
            AngleAxis(_y, Vector3.up) * AngleAxis(_x, Vector3.right) * AngleAxis(_z, Vector3.forward);

        public static Quaternion Euler(Vector3 _euler) => Euler(_euler.x, _euler.y, _euler.z);

        public static Quaternion LookRotation(Vector3 _forward)
        {
            Vector3 f = _forward.normalized;
            if (f == Vector3.zero) return identity;
            float pitch = -(float)Math.Asin(Mathf.Clamp(f.y, -1, 1)) * Mathf.Rad2Deg;
            float yaw = Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg;
            return Euler(pitch, yaw, 0);
        }

        public static Quaternion Inverse(Quaternion _q) => new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);

        public Vector3 eulerAngles
        {
            get
            {
                float sx = Mathf.Clamp(2 * (w * x - y * z), -1, 1);
                float ax = (float)Math.Asin(sx), ay, az;
                if (Math.Abs(sx) < 0.9999f)
                {
                    ay = Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                    az = Mathf.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                }
                else
                {
                    ay = Mathf.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
                    az = 0;
                }
                return new Vector3(Wrap(ax * Mathf.Rad2Deg), Wrap(ay * Mathf.Rad2Deg), Wrap(az * Mathf.Rad2Deg));
            }
        }

        static float Wrap(float _deg)
        {
            _deg %= 360f;
            if (_deg < 0) _deg += 360f;
            return _deg >= 359.9999f ? 0 : _deg;
        }

        public static Quaternion operator *(Quaternion _a, Quaternion _b) => new Quaternion(
            _a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
            _a.w * _b.y - _a.x * _b.z + _a.y * _b.w + _a.z * _b.x,
            _a.w * _b.z + _a.x * _b.y - _a.y * _b.x + _a.z * _b.w,
            _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);

        public static Vector3 operator *(Quaternion _q, Vector3 _v)
        {
            Vector3 u = new Vector3(_q.x, _q.y, _q.z);
            Vector3 t = 2 * Vector3.Cross(u, _v);
            return _v + _q.w * t + Vector3.Cross(u, t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float _r, float _g, float _b, float _a = 1f) { r = _r; g = _g; b = _b; a = _a; }

        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);

        public static Color Lerp(Color _a, Color _b, float _t)
        {
            _t = Mathf.Clamp01(_t);
            return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t);
        }

        public override bool Equals(object _o) => _o is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static int Abs(int _i) => Math.Abs(_i);
        public static float Clamp(float _v, float _min, float _max) => _v < _min ? _min : _v > _max ? _max : _v;
        public static int Clamp(int _v, int _min, int _max) => _v < _min ? _min : _v > _max ? _max : _v;
        public static float Clamp01(float _v) => Clamp(_v, 0f, 1f);
        public static float Atan2(float _y, float _x) => (float)Math.Atan2(_y, _x);
        public static float Sin(float _f) => (float)Math.Sin(_f);
        public static float Cos(float _f) => (float)Math.Cos(_f);
        public static int RoundToInt(float _f) => (int)Math.Round(_f);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>The top is excluded.</summary>
        public static int Range(int _min, int _max) => _min >= _max ? _min : rng.Next(_min, _max);

        /// <summary>
        /// In this stub the top is never returned, since NextDouble stays below 1; Unity documents
        /// its float Range as including both ends.
        /// </summary>
        public static float Range(float _min, float _max) => _min + (float)rng.NextDouble() * (_max - _min);
    }
}
