// Stand-in for the Unity engine: vectors, rotations, colours and Mathf, with the engine's
// conventions (left-handed, y up, degrees, Euler angles applied z, x, then y).
using System;

namespace UnityEngine
{
  public struct Vector3
  {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

    public static float Magnitude(Vector3 v) => Mathf.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);

    public static float Distance(Vector3 a, Vector3 b) => Magnitude(a - b);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
      var distance = Distance(current, target);
      return distance <= maxDistanceDelta || distance == 0 ? target : current + (target - current) / distance * maxDistanceDelta;
    }

    /// <summary>
    /// The angle between two directions in degrees, 0 to 180.
    /// </summary>
    public static float Angle(Vector3 from, Vector3 to)
    {
      var lengths = Magnitude(from) * Magnitude(to);
      if (lengths < 1e-15f)
        return 0f;
      var cos = (from.x * to.x + from.y * to.y + from.z * to.z) / lengths;
      return Mathf.Rad2Deg * (float)Math.Acos(Math.Clamp(cos, -1f, 1f));
    }

    internal static Vector3 Cross(Vector3 a, Vector3 b) =>
      new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
  }

  public struct Quaternion
  {
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w)
    {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
      var n = axis / Vector3.Magnitude(axis);
      var half = angle * Mathf.Deg2Rad / 2;
      var s = (float)Math.Sin(half);
      return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
    }

    public static Quaternion Euler(float x, float y, float z) =>
      AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);

    /// <summary>
    /// The Euler angles in degrees, each from 0 to 360.
    /// </summary>
    public Vector3 eulerAngles
    {
      get
      {
        var pitch = Math.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f));
        var yaw = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
        var roll = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
        return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
      }
    }

    private static float Degrees(double radians)
    {
      // Rounds to four decimals before wrapping into 0 to 360; Unity returns the angles without
      // this rounding.
      var d = (float)Math.Round(radians * Mathf.Rad2Deg, 4) % 360f;
      return d < 0 ? d + 360f : d;
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
      a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      var u = new Vector3(q.x, q.y, q.z);
      var t = Vector3.Cross(u, v) * 2;
      return v + t * q.w + Vector3.Cross(u, t);
    }
  }

  public struct Color
  {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a = 1f)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    /// <summary>
    /// Colours are equal within a tiny tolerance, as in the engine.
    /// </summary>
    public static bool operator ==(Color x, Color y) =>
      (x.r - y.r) * (x.r - y.r) + (x.g - y.g) * (x.g - y.g) + (x.b - y.b) * (x.b - y.b) + (x.a - y.a) * (x.a - y.a) < 1e-10f;

    public static bool operator !=(Color x, Color y) => !(x == y);

    public override bool Equals(object other) => other is Color c && this == c;

    public override int GetHashCode() => (r, g, b, a).GetHashCode();

    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
  }

  public static class Mathf
  {
    internal const float Deg2Rad = (float)(Math.PI / 180);
    public const float Rad2Deg = (float)(180 / Math.PI);

    public static float Abs(float f) => Math.Abs(f);
    public static float Atan(float f) => (float)Math.Atan(f);
    internal static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Sqrt(float f) => (float)Math.Sqrt(f);
    public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    public static float Min(float a, float b) => Math.Min(a, b);

    /// <summary>
    /// Rounds to the nearest whole number, a half to the even one.
    /// </summary>
    public static float Round(float f) => (float)Math.Round(f);
  }
}
