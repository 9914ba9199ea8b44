using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Represents and angle and provides basic arithmetic.
/// </summary>
public struct Angle :IComparable, IComparable<float>, IComparable<Angle>, IEquatable<float>, IEquatable<Angle> {
	/// <summary>
	/// Undefined is 0, so default(Angle) has this unit.
	/// </summary>
	public enum AngleUnit  {
		/// <summary>
		/// The undefined fallback. Cannot be used to set angles.
		/// </summary>
		Undefined = 0,
		/// <summary>
		/// Degrees.
		/// </summary>
		Degree = 1,
		/// <summary>
		/// Radians.
		/// </summary>
		Radian = 2
	}
	
	/// <summary>
	/// PI/180 and 180/PI in single precision.
	/// </summary>
	private const float Deg2Rad = 0.017453292f, Rad2Deg = 57.29578f;
	
	private AngleUnit _unit;
	private float _angle;

	/// <summary>
	/// Initializes a new instance of the <see cref="Angle"/> struct.
	/// </summary>
	/// <param name="degrees">Initial value in degrees.</param>
	/// <param name="unit">The unit of the angle. Defaults to Degree for convenience.</param>
	public Angle(float degrees, [Optional, DefaultParameterValue(AngleUnit.Degree)] AngleUnit unit) {
		_unit = unit;
		// Stored as given; it is not normalized until a read.
		_angle = degrees;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="Angle"/> struct.
	/// </summary>
	/// <param name="unit">The unit of the angle. Defaults to Degree for convenience.</param>
	public Angle([Optional, DefaultParameterValue(AngleUnit.Degree)] AngleUnit unit) {
		// A struct constructor must assign every field before it returns.
		_angle = 0;
		_unit = unit;
	}

	/// <summary>
	/// Generates an instance of Angle from degrees.
	/// </summary>
	public static Angle FromDegrees(float value) {
		return new Angle(value, AngleUnit.Degree);
	}

	/// <summary>
	/// Generates an instance of Angle from radians.
	/// </summary>
	public static Angle FromRadians(float value) {
		return new Angle(value, AngleUnit.Radian);
	}

	/// <summary>
	/// The specified unit for the angle.
	/// Switching this does convert the internal value automatically.
	/// </summary>
	/// <value>The unit.</value>
	public AngleUnit Unit {
		get {
			return _unit;
		}
		set {
			if (value == AngleUnit.Undefined)
				throw new InvalidOperationException("Angle unit cannot be set to Undefined.");
			if (_unit != value) {
				// Get must run before _unit changes, because it picks the conversion factor from
				// the old unit; swapping these lines would keep the number unconverted.
				_angle = Get(value);
				_unit = value;
			}
		}
	}

	/// <summary>
	/// The value of the angle in degrees.
	/// </summary>
	/// <value>The angle in degrees.</value>
	public float Degrees {
		get {
			return Get(AngleUnit.Degree);
		}
		set {
			Set(value, AngleUnit.Degree);
		}
	}
	
	/// <summary>
	/// The value of the angle in radians.
	/// </summary>
	/// <value>The angle in radians.</value>
	public float Radians {
		get {
			return Get(AngleUnit.Radian);
		}
		set {
			Set(value, AngleUnit.Radian);
		}
	}
	/// <summary>
	/// Gets the value of the angle in the specified unit.
	/// </summary>
	/// <returns>The angle in the specified unit.</returns>
	/// <param name="unit">The unit to return.</param>
	public float Get([Optional, DefaultParameterValue(AngleUnit.Degree)] AngleUnit unit) {
		// Reads always normalize first, so results are within one turn. Normalize writes _angle,
		// so on a copy of the struct only the copy changes.
		Normalize();
		if (unit == _unit)
			return _angle;
		else if (unit == AngleUnit.Degree)
			return _angle * Rad2Deg;
		else
			return _angle * Deg2Rad;
	}
	
	/// <summary>
	/// Sets the angle's value in the specified unit.
	/// </summary>
	/// <param name="value">The angle size.</param>
	/// <param name="unit">The specified unit of the size param.</param>
	public void Set(float value, [Optional, DefaultParameterValue(AngleUnit.Degree)] AngleUnit unit) {
		// The value is converted into the current unit, so the stored unit never changes here.
		// Example: Set(180, Degree) on a radian angle stores about 3.14159.
		if (unit == _unit)
			_angle = value;
		else if (unit == AngleUnit.Degree)
			_angle = value * Deg2Rad;
		else
			_angle = value * Rad2Deg;
	}

	/// <summary>
	/// Returns the angle's 180 degree value in its current unit.
	/// </summary>
	/// <value>The half angle value.</value>
	private float Half {
		get {
			// Any unit other than Degree, Undefined included, takes the radian value.
			return _unit == AngleUnit.Degree ? 180 : Mathf.PI;
		}
	}

	/// <summary>
	/// Returns the angle's 360 degree value in its current unit.
	/// </summary>
	/// <value>The full angle value.</value>
	private float Full {
		get {
			return _unit == AngleUnit.Degree ? 360 : Mathf.PI * 2 ;
		}
	}

	/// <summary>
	/// Normalize the angle into the range of one full turn.
	/// </summary>
	private void Normalize() {
		// C# % keeps the dividend's sign, so the extra "+ Full" and second % map negatives into
		// [0, Full). For example, -90: -90 % 360 = -90, then +360 = 270, then 270 % 360 = 270; 450
		// becomes 90.
		_angle = (_angle % Full + Full) % Full;
	}
	
	public override string ToString() {
		// "R" prints a float that parses back to the same value.
		return string.Format("[Angle: {0} in {1}s]" , _angle.ToString("R"), _unit);
	}

	/// <summary>
	/// Returns the sum of the angle and another.
	/// </summary>
	/// <returns>The angle sum.</returns>
	/// <param name="other">Another instance of Angle with same unit.</param>
	public Angle Add(Angle other) {
		// other is converted to this unit first. Example: 90 degrees plus an angle of PI radians
		// gives 270 degrees. The sum stays unnormalized until the next read.
		return new Angle(_angle + other.Get(_unit), _unit);
	}

	/// <summary>
	/// Returns the sum of the angle and another.
	/// </summary>
	/// <returns>The angle sum.</returns>
	/// <param name="value">Another angle value with same unit.</param>
	public Angle Add(float value) {
		// value is taken in this angle's unit.
		return new Angle(_angle + value, _unit);
	}

	/// <summary>
	/// Subtract the specified angle from the current one.
	/// </summary>
	/// <param name="other">Another instance of Angle with same unit.</param>
	public Angle Subtract(Angle other) {
		return new Angle(_angle - other.Get(_unit), _unit);
	}

	/// <summary>
	/// Subtract the specified angle from the current one.
	/// </summary>
	/// <param name="value">Another angle value with same unit.</param>
	public Angle Subtract(float value) {
		return new Angle(_angle - value, _unit);
	}


	/// <summary>
	/// Multiply current angle by another.
	/// </summary>
	/// <param name="other">Another instance of Angle with same unit.</param>
	public Angle Multiply(Angle other) {
		return new Angle(_angle * other.Get(_unit), _unit);
	}

	/// <summary>
	/// Multiply current angle by another.
	/// </summary>
	/// <param name="value">Another angle value with same unit.</param>
	public Angle Multiply(float value) {
		return new Angle(_angle * value, _unit);
	}


	/// <summary>
	/// Divide current angle by another.
	/// </summary>
	/// <param name="other">Another instance of Angle with same unit.</param>
	public Angle Divide(Angle other) {
		return new Angle(_angle / other.Get(_unit), _unit);
	}

	/// <summary>
	/// Divide current angle by another.
	/// </summary>
	/// <param name="value">Another angle value with same unit.</param>
	public Angle Divide(float value) {
		return new Angle(_angle / value, _unit);
	}

	/// <summary>
	/// Returns the opposite angle.
	/// </summary>
	public Angle Reverse() {
		// Adds half a turn. Example: 270 becomes 450, read back as 90.
		return new Angle(_angle + Half, _unit);
	}

	/// <summary>
	/// Returns the closest distance between this angle and another.
	/// </summary>
	/// <param name="value">Another angle value, in the same unit as this angle.</param>
	public Angle Distance(float value) {
		Normalize();
		float delta = Math.Abs(_angle - value);
		// Assumes both values lie within one turn. Example: 350 and 10 give 340, folded to 20.
		if (delta > Half)
			delta = Full - delta;
		return new Angle(delta, _unit);
	}

	/// <summary>
	/// Returns the closest distance between this angle and another.
	/// </summary>
	/// <param name="other">Another instance of Angle, to measure distance from. Any unit works.</param>
	public Angle Distance(Angle other) {
		return Distance(other.Get(_unit));
	}

	/// <summary>
	/// Returns the shortest difference between this angle and another.
	/// Result is negative if current angle is smaller.
	/// </summary>
	/// <param name="value">Another angle value, in the same unit as this angle.</param>
	public float Difference(float value) {
		Normalize();
		float delta = value - _angle;
		if (Math.Abs(delta) > Half)
			delta = (Full - Math.Abs(delta)) * -Math.Sign(delta);
		return delta;
	}

	/// <summary>
	/// Returns the shortest difference between this angle and another.
	/// Result is negative if current angle is smaller.
	/// </summary>
	/// <param name="other">Another instance of Angle, to measure difference from. Any unit works.</param>
	public float Difference(Angle other) {
		return Difference(other.Get(_unit));
	}

	/// <summary>
	/// Returns a value exactly between the two angles.
	/// </summary>
	/// <param name="first">Angle.</param>
	/// <param name="second">Angle, can be any unit.</param>
	public static Angle Center(Angle first, Angle second) {
		float a = first.Get(first.Unit), b = second.Get(first.Unit);
		float result = (a + b)/2;
		// When the raw gap exceeds half a turn, the plain mean lies on the far side, so half a
		// turn is added. Example: 350 and 10 average to 180; since 350 > 10 + 180, the result is
		// 360, read back as 0.
		if (a + first.Half < b || b + first.Half < a)
			result += first.Half;
		
		return new Angle(result, first.Unit);
	}

	public override bool Equals (object obj) {
		// A boxed float is read as a value in this angle's unit.
		if (obj is float)
			return Equals((float)obj);
		else if (obj is Angle)
			return Equals((Angle)obj);
		else
			return false;
	}
	
	public override int GetHashCode ()
	{
		// Normalized as Equals does, so 360 and 0 hash alike.
		Normalize();
		return _angle.GetHashCode();
	}
	
	/// <summary>
	/// Determines whether the specified object is equal to the current object.
	/// </summary>
	/// <param name="other">The other angle to compare.</param>
	/// <returns>true if they are equal; otherwise, false.</returns>
	public bool Equals(Angle other) {
		Normalize();
		// Both sides are normalized and then compared exactly, so conversion rounding between
		// units can make close angles unequal.
		return _angle == other.Get(_unit);
	}

	/// <summary>
	/// Determines whether the specified object is equal to the current object.
	/// </summary>
	/// <param name="value">The other angle value to compare, in the same unit as this angle.</param>
	/// <returns>true if they are equal; otherwise, false.</returns>
	public bool Equals(float value) {
		Normalize();
		return _angle == value;
	}

	/// <summary>
	/// Determines whether the specified angle is on the exact opposite of this one.
	/// </summary>
	/// <param name="other">The other angle to check.</param>
	/// <returns>true if this angle is exactly 180 degrees from the other; otherwise, false.</returns>
	public bool Opposite(float other) {
		Normalize();
		// Both orderings are checked, because with both values within one turn only one side can
		// reach the other by adding Half. Example: 30 and 210. Floats are compared exactly.
		return _angle + Half == other || _angle == other + Half;
	}

	/// <summary>
	/// Determines whether the specified angle is on the exact opposite of this one.
	/// </summary>
	/// <param name="other">The other angle to check.</param>
	/// <returns>true if this angle is exactly 180 degrees from the other; otherwise, false.</returns>
	public bool Opposite(Angle other) {
		return Opposite(other.Get(_unit));
	}

	/// <summary>
	/// Determines if the other angle is smaller than this one.
	/// </summary>
	/// <param name="value">The other angle value to compare, in the same unit as this angle.</param>
	public bool LessThan(float value) {
		// Anything neither ahead nor equal counts as less, including the exact opposite.
		return !GreaterThan(value) && !Equals(value);
	}

	/// <summary>
	/// Determines if the other angle is smaller than this one.
	/// </summary>
	/// <param name="other">The other angle to compare.</param>
	public bool LessThan(Angle other) {
		return LessThan(other.Get(_unit));
	}

	/// <summary>
	/// Determines if the other angle is smaller than or equal to this one.
	/// </summary>
	/// <param name="value">The other angle value to compare, in the same unit as this angle.</param>
	public bool LessThanOrEqual(float value) {
		return !GreaterThan(value);
	}

	/// <summary>
	/// Determines if the other angle is smaller than or equal to this one.
	/// </summary>
	/// <param name="other">The other angle to compare.</param>
	public bool LessThanOrEqual(Angle other) {
		return !GreaterThan(other.Get(_unit));
	}

	/// <summary>
	/// Determines if the other angle is greater than this one.
	/// </summary>
	/// <param name="value">The other angle value to compare, in the same unit as this angle.</param>
	public bool GreaterThan(float value) {
		Normalize();
		// Returns false when value lies on the forward half-open arc (this, this + Half], wrapping
		// past Full, so an exactly opposite value counts as ahead. Example in degrees: this 10,
		// value 350 gives true; this 10, value 190 gives false. Expects value within [0, Full).
		if (_angle == value || (_angle >= Half && (value > _angle || value <= _angle - Half)) || (_angle < Half && value > _angle && value <= _angle + Half))
			return false;
		else
			return true;
	}

	/// <summary>
	/// Determines if the other angle is greater than this one.
	/// </summary>
	/// <param name="other">The other angle to compare.</param>
	public bool GreaterThan(Angle other) {
		return GreaterThan(other.Get(_unit));
	}

	/// <summary>
	/// Determines if the other angle is greater than or equal to this one.
	/// </summary>
	/// <param name="value">The other angle value to compare, in the same unit as this angle.</param>
	public bool GreaterThanOrEqual(float value) {
		return !LessThan(value);
	}

	/// <summary>
	/// Determines if the other angle is greater than or equal to this one.
	/// </summary>
	/// <param name="other">The other angle to compare.</param>
	public bool GreaterThanOrEqual(Angle other) {
		return !LessThan(other.Get(_unit));
	}
	
	#region Operator and comparison overloads
	public int CompareTo (object obj)
	{
		if (obj is float)
			return CompareTo((float)obj);
		else if (obj is Angle)
			return CompareTo((Angle)obj);
		else if (obj == null)
			return 1;
		throw new ArgumentException();
	}

	public int CompareTo (float other)
	{
		// Plain numeric order of the stored values, not the wrap-aware order used by the < and >
		// operators.
		return _angle.CompareTo(other);
	}

	public int CompareTo (Angle other)
	{
		return _angle.CompareTo(other.Get(_unit));
	}
	
	public static Angle operator +(Angle first, Angle second) {
		return first.Add(second);
	}

	public static Angle operator +(Angle first, float second) {
		return first.Add(second);
	}

	public static Angle operator -(Angle first, Angle second) {
		return first.Subtract(second);
	}

	public static Angle operator -(Angle first, float second) {
		return first.Subtract(second);
	}

	public static Angle operator *(Angle first, float second) {
		return first.Multiply(second);
	}

	public static Angle operator -(float first, Angle second) {
		return new Angle(first, second.Unit).Subtract(second);
	}

	public static Angle operator /(Angle first, float second) {
		return first.Divide(second);
	}

	public static bool operator ==(Angle first, Angle second) {
		return first.Equals(second);
	}

	public static bool operator ==(Angle first, float second) {
		return first.Equals(second);
	}

	public static bool operator ==(float first, Angle second) {
		return second.Equals(first);
	}

	public static bool operator !=(Angle first, Angle second) {
		return !first.Equals(second);
	}

	public static bool operator !=(Angle first, float second) {
		return !first.Equals(second);
	}
	
	public static bool operator !=(float first, Angle second) {
		return !second.Equals(first);
	}
	
	public static bool operator <(Angle first, Angle second) {
		return first.LessThan(second);
	}
	
	public static bool operator <(Angle first, float second) {
		return first.LessThan(second);
	}
	
	public static bool operator <(float first, Angle second) {
		return second.GreaterThan(first);
	}
	
	public static bool operator >(Angle first, Angle second) {
		return first.GreaterThan(second);
	}

	public static bool operator >(Angle first, float second) {
		return first.GreaterThan(second);
	}
	
	public static bool operator >(float first, Angle second) {
		return second.LessThan(first);
	}

	public static bool operator <=(Angle first, Angle second) {
		return first.LessThanOrEqual(second);
	}
	
	public static bool operator <=(Angle first, float second) {
		return first.LessThanOrEqual(second);
	}

	public static bool operator <=(float first, Angle second) {
		return second.GreaterThanOrEqual(first);
	}
	
	public static bool operator >=(Angle first, Angle second) {
		return first.GreaterThanOrEqual(second);
	}
	
	public static bool operator >=(Angle first, float second) {
		return first.GreaterThanOrEqual(second);
	}
		
	public static bool operator >=(float first, Angle second) {
		return second.LessThanOrEqual(first);
	}
	
	public static Angle operator ~(Angle angle) {
		return angle.Reverse();
	}
	#endregion
}
