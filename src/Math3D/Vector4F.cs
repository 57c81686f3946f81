using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Math3D
{
    /// <summary>
    /// Implementation of a 4 component Vector.
    /// </summary>
    [TypeConverterAttribute(typeof(Vector4FConverter)), Serializable]
    [System.Reflection.DefaultMember("Item")]
    internal struct Vector4F : ICloneable
    {
        /// <summary>Standard class converter for the Vector4F Structure</summary>
        internal sealed class Vector4FConverter : ExpandableObjectConverter
        {
            /// <summary>
            /// Stadard constructor for the Vector4FConverter class.
            /// </summary>
            public Vector4FConverter()
            {
            }

            /// <summary>
            /// Determines whether this Vector4 can be converted from a given value
            /// </summary>
            /// <param name="v_lfContext">Descriptor context</param>
            /// <param name="v_lttSourceType">Type of object converting from</param>
            /// <returns>True if the object is of a convertable type (includes strings), false if not</returns>
            public override bool CanConvertFrom(ITypeDescriptorContext v_lfContext, Type v_lttSourceType)
            {
                // We'll auto-parse a string into a Vector4F object, note that the string
                // passed to this must be of the form "X:# Y:# Z:# W:#", otherwise this will probably fail.
                if (v_lttSourceType == typeof(string))
                {
                    // Returning true routes string input through ConvertFrom and on to Parse, so
                    // text that does not fit Parse's pattern is not rejected here; it throws
                    // ProgramException later.
                    return true;
                }

                // Other source types fall to the base converter, which accepts only what
                // ExpandableObjectConverter already handles.
                return base.CanConvertFrom(v_lfContext, v_lttSourceType);
            }

            /// <summary>
            /// Determines whether this Vector4 can be converted to a given value
            /// </summary>
            /// <param name="v_lfContext">Descriptor context</param>
            /// <param name="v_lttDestinationType">Type of object converting to</param>
            /// <returns>True if the object is of a convertable type (includes strings), false if not</returns>
            public override bool CanConvertTo(ITypeDescriptorContext v_lfContext, Type v_lttDestinationType)
            {
                // String is the only destination type added here; every other target falls to the
                // base converter.
                if (v_lttDestinationType == typeof(string))
                {
                    return true;
                }

                return base.CanConvertTo(v_lfContext, v_lttDestinationType);
            }

            /// <summary>
            /// Converts the input value to a specific type, including possibly a string.
            /// </summary>
            /// <param name="v_lfContext">Descriptor context</param>
            /// <param name="v_lfCulture">Formatting Culture Information</param>
            /// <param name="v_lfValue">Input value</param>
            /// <param name="v_lttDestinationType">Type of object converting to</param>
            /// <returns>The converted object, of the input type (as in a string), otherwise null.</returns>
            public override object ConvertTo(ITypeDescriptorContext v_lfContext, 
                System.Globalization.CultureInfo v_lfCulture, object v_lfValue, Type v_lttDestinationType)
            {
                // Check and see if we are trying to get a vector as a string and we have the
                // right type of object to convert from, then generate the string for the vector
                // using the current format of the vector.
                if (v_lttDestinationType == typeof(string) && v_lfValue is Vector4F)
                {
                    // The text comes from ToString, so it is formatted with the invariant culture's
                    // number format.
                    return ((Vector4F)v_lfValue).ToString();
                }
                else
                {
                    // Something went wrong or we are trying to convert a vector into something it
                    // need not be converted to, in either case, just call on the base constructor.
                    return base.ConvertTo(v_lfContext, v_lfCulture,
                        v_lfValue, v_lttDestinationType);
                }
            }

            /// <summary>
            /// Converts the given value object to the type of this Vector4F.
            /// </summary>
            /// <param name="v_lfContext">An ITypeDescriptorContext that provides a format context.</param>
            /// <param name="v_lfCulture">The CultureInfo object of the current thread.</param>
            /// <param name="v_lfValue">The input object to convert to Vector4F.</param>
            /// <returns>The converted Vector4F object.</returns>
            public override object ConvertFrom(ITypeDescriptorContext v_lfContext, System.Globalization.CultureInfo v_lfCulture, object v_lfValue)
            {
                // If the type is a string (i.e. we are trying to convert a string to a Vector4F, se
                // if it's parsable with the Parse convertor function).
                if(v_lfValue.GetType() == typeof(string))
                {
                    // Only strings reach this line. A null value has already thrown
                    // NullReferenceException from the GetType call above, and text outside Parse's
                    // pattern throws ProgramException rather than the NotSupportedException the
                    // base converter would raise.
                    return Vector4F.Parse((String)v_lfValue);
                }
                else // Otherwise, wa are probably trying to convert some other number form to a Vector4F.
                {
                    // The base converter throws NotSupportedException for source types it cannot
                    // handle.
                    return base.ConvertFrom(v_lfContext, v_lfCulture, v_lfValue);
                }
            }

            /// <summary>
            /// Determines whether Vector4 format object values are supported by this converter (they are)
            /// </summary>
            /// <param name="v_lfContext">A format context</param>
            /// <returns>Mostly just true</returns>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext v_lfContext)
            {
                // Together with GetStandardValues, this gives property editors a list of fixed
                // vectors. GetStandardValuesExclusive keeps the base default of false, so other
                // values can still be typed in.
                return true;
            }

            /// <summary>
            /// Gets a list of standard Vector4 values supported.
            /// </summary>
            /// <param name="v_lfContext">Unused Format Context</param>
            /// <returns>List of Standard values supported</returns>
            public override TypeConverter.StandardValuesCollection 
                GetStandardValues(ITypeDescriptorContext v_lfContext)
            {
                // We will support these standard values with convert functions
                System.ComponentModel.TypeConverter.StandardValuesCollection lfValues;
                // The entries are boxed copies of the static vectors, so nothing an editor does
                // with them alters the fields.
                lfValues = new System.ComponentModel.TypeConverter.StandardValuesCollection(
                    new Object[] {  Zero,
                                    XAxis,
                                    YAxis,
                                    ZAxis,
                                    WAxis});

                return lfValues;
            }
        }
        #region Fields

        /// <summary>The X Component of the Vector</summary>
        private float mfX;

        /// <summary>The Y Component of the Vector</summary>
        private float mfY;

        /// <summary>The Z Component of the Vector</summary>
        private float mfZ;

        /// <summary>The W Component of the Vector</summary>
        private float mfW;

        #endregion
        #region Constructors
        /// <summary>
        /// Constructor for generating a Vector4F from four floating point values.
        /// </summary>
        /// <param name="p_lfX">The X Component of the Vector</param>
        /// <param name="p_lfY">The Y Component of the Vector</param>
        /// <param name="p_lfZ">The Z Component of the Vector</param>
        /// <param name="p_lfW">The W Component of the Vector</param>
        internal Vector4F(float p_lfX, float p_lfY, float p_lfZ, float p_lfW)
        {
            // Values are stored as given. NaN and infinities are accepted and carry through all
            // later arithmetic.
            mfX = p_lfX;
            mfY = p_lfY;
            mfZ = p_lfZ;
            mfW = p_lfW;
        }

        /// <summary>
        /// Standard Constructor for a F4Vector, this constructor simply
        /// inherts all the state from its argument.
        /// </summary>
        /// <param name="p_lfCopyFrom">The Vector to copy state from</param>
        internal Vector4F(Vector4F p_lfCopyFrom)
        {
            // Plain assignment already copies all four fields of a struct, so this yields an
            // independent value, as Copy and Clone rely on.
            mfX = p_lfCopyFrom.GetX();
            mfY = p_lfCopyFrom.GetY();
            mfZ = p_lfCopyFrom.GetZ();
            mfW = p_lfCopyFrom.GetW();
        }

        /// <summary>
        /// Constructor for generating a Vector4F from an array of floating
        /// point numbers.
        /// </summary>
        /// <param name="p_lfXYZ">Array of floats with length >= 4 for X, Y, Z, W</param>
        internal Vector4F(float[] p_lfXYZ)
        {
            // Only indices 0 to 3 are read. Extra elements are ignored, fewer than four throw
            // IndexOutOfRangeException, and a null array throws NullReferenceException.
            mfX = p_lfXYZ[0];
            mfY = p_lfXYZ[1];
            mfZ = p_lfXYZ[2];
            mfW = p_lfXYZ[3];
        }

        /// <summary>
        /// Constructor for generating a Vector4F from a generic collection of floating
        /// point number objects.
        /// </summary>
        /// <param name="p_lfXYZ">List of floats with length >= 4 for X, Y, Z, W</param>
        internal Vector4F(List<float> p_lfXYZ)
        {
            // Same rule as the array form, except that a list shorter than four throws
            // ArgumentOutOfRangeException.
            mfX = p_lfXYZ[0];
            mfY = p_lfXYZ[1];
            mfZ = p_lfXYZ[2];
            mfW = p_lfXYZ[3];
        }

        #endregion
        #region Properties

        /// <summary>Vector with all memers zero.</summary>
        internal static readonly Vector4F Zero = new Vector4F(0, 0, 0, 0);

        /// <summary>Vector representing the X axis (no non-zero members except X)</summary>
        internal static readonly Vector4F XAxis = new Vector4F(1, 0, 0, 0);

        /// <summary>Vector representing the Y axis (no non-zero members except Y)</summary>
        internal static readonly Vector4F YAxis = new Vector4F(0, 1, 0, 0);

        /// <summary>Vector representing the Z axis (no non-zero members except Z)</summary>
        internal static readonly Vector4F ZAxis = new Vector4F(0, 0, 1, 0);

        /// <summary>Vector representing the W axis (no non-zero members except W)</summary>
        internal static readonly Vector4F WAxis = new Vector4F(0, 0, 0, 1);


        internal float GetX() { return this.mfX; }

        /// <summary>
        /// The setters change this instance in place. Called on a readonly field such as Zero, or
        /// on a vector returned by a property or indexer, they act on a temporary copy and the
        /// stored vector stays unchanged.
        /// </summary>
        internal void SetX(float p_fValue) { this.mfX = p_fValue; }

        internal float GetY() { return this.mfY; }

        internal void SetY(float p_fValue) { this.mfY = p_fValue; }

        internal float GetZ() { return this.mfZ; }

        internal void SetZ(float p_fValue) { this.mfZ = p_fValue; }

        internal float GetW() { return this.mfW; }

        internal void SetW(float p_fValue) { this.mfW = p_fValue; }

        /// <summary>The X Component of the Vector</summary>
        internal float X { get { return this.mfX; } set { this.mfX = value; } }

        /// <summary>The Y Component of the Vector</summary>
        internal float Y { get { return this.mfY; } set { this.mfY = value; } }

        /// <summary>The Z Component of the Vector</summary>
        internal float Z { get { return this.mfZ; } set { this.mfZ = value; } }



        #endregion
        #region ICloneable
        /// <summary>
        /// Implementation of ICloneable.Clone that returns a copy of the current instance.
        /// </summary>
        /// <returns>Returns a reference to the copy object (as an object type) </returns>
        object ICloneable.Clone()
        {
            // The copy is boxed, so ICloneable callers must unbox the result back to Vector4F.
            Vector4F lfNew;
            lfNew = new Vector4F(this);
            return lfNew;
        }

        #endregion
        #region IEquatable

        /// <summary>
        /// Strongly typed clone method
        /// </summary>
        /// <returns>Returns a reference to the cloned instance (as a copy object type)</returns>
        internal Vector4F Copy()
        {
            // Equivalent to plain assignment, since Vector4F is a value type.
            Vector4F lfNew;
            lfNew = new Vector4F(this);
            return lfNew;
        }

        #endregion
        #region Static Parse Functions

        /// <summary>
        /// Parses a Vector4F value out of an input string.  The string must be of the form:
        /// X:FLOAT_VAL Y:FLOAT_VAL Z:FLOAT_VAL W:FLOAT_VAL
        /// (the spacing between tokens can be any number of space and tab characters but no
        /// carriage returns)
        /// If this form is not abided by, this method will throw an exception.
        /// </summary>
        /// <param name="v_lfInput">The input string to parse (of the form described above)</param>
        /// <returns>The Vector4F described by the input</returns>
        internal static Vector4F Parse(string v_lfInput)
        {
            // Set up a Regexp (Regular Expression) for extracting the desired float values out of the
            // input string, the form is:
            // X:####.#### SEPARATOR Y:####.#### SEPARATOR Z:####.#### SEPARATOR W:#####.####
            // with each # representing a digit, the SEPARATOR is any number of space or tab characters.
            Regex lfRegexpr = new Regex("X:(?<X>(\\-)?\\d{1,4}\\.\\d{1,10})\\p{Zs}*\\p{Zs}*Y:(?<Y>(\\-)?\\d{1,4}\\.\\d{1,10})" +
                                        "\\p{Zs}*\\p{Zs}*Z:(?<Z>(\\-)?\\d{1,4}\\.\\d{1,10})\\p{Zs}*\\p{Zs}*W:(?<W>(\\-)?\\d{1,5}\\.\\d{1,10})",
                                        RegexOptions.Singleline);
            Match lfStrMatch;

            // The match is not anchored, so text before "X:" or after the W value is ignored, and
            // the first match wins. Each number needs an optional '-', 1 to 4 integer digits (1 to
            // 5 for W), a '.', and 1 to 10 fraction digits. "X:1.5 Y:-2.0 Z:0.25 W:1.0" parses; a
            // value without '.' or with a leading '+' does not. \p{Zs}* allows zero or more
            // Unicode space separators, so the components may also be written with nothing between
            // them.
            lfStrMatch = lfRegexpr.Match(v_lfInput);

            // If we passed the Regular Expression match check, meaning we found what we were looking for.
            if (lfStrMatch.Success == true)
            {
                // Convert the strings to floats and store them in the Vector4
                return new Vector4F(float.Parse(lfStrMatch.Result("${X}"), System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(lfStrMatch.Result("${Y}"), System.Globalization.CultureInfo.InvariantCulture), float.Parse(lfStrMatch.Result("${Z}"), System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(lfStrMatch.Result("${W}"), System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                // Callers that expect bad input should use TryParse instead of catching this.
                throw new ProgramException("The input string was not of the proper format to parse a vector!");
            }
        }

        /// <summary> Tries to parse a string to a vector though does not throw an exception if it fails</summary>
        /// <param name="v_lfInput">The string to try to parse into a vector</param>
        /// <param name="v_lfOutput">The output vector to write the parse result to</param>
        /// <returns>True if the parse worked, false otherwise.</returns>
        internal static bool TryParse(string v_lfInput, out Vector4F v_lfOutput)
        {
            // Set up a Regexp (Regular Expression) for extracting the desired float values out of the
            // input string, the form is:
            // X:####.#### SEPARATOR Y:####.#### SEPARATOR Z:#####.#### SEPARATOR W:#####.####
            // with each # representing a digit, the SEPARATOR is any number of space or tab characters.
            Regex lfRegexpr = new Regex("X:(?<X>(\\-)?\\d{1,4}\\.\\d{1,10})\\p{Zs}*\\p{Zs}*Y:(?<Y>(\\-)?\\d{1,4}\\.\\d{1,10})" +
                                        "\\p{Zs}*\\p{Zs}*Z:(?<Z>(\\-)?\\d{1,5}\\.\\d{1,10})\\p{Zs}*\\p{Zs}*W:(?<W>(\\-)?\\d{1,5}\\.\\d{1,10})",
                                        RegexOptions.Singleline);
            Match lfStrMatch;

            // Pattern: optional '-', integer digits (up to 4 for X and Y, up to 5 for Z and W),
            // '.', and 1 to 10 fraction digits. It is unanchored, as in Parse.
            lfStrMatch = lfRegexpr.Match(v_lfInput);

            // If we passed the Regular Expression match check, meaning we found what we were looking for.
            if (lfStrMatch.Success == true)
            {
                // Convert the strings to floats and store them in the Vector4
                v_lfOutput = new Vector4F(float.Parse(lfStrMatch.Result("${X}")),
                    float.Parse(lfStrMatch.Result("${Y}")), float.Parse(lfStrMatch.Result("${Z}")),
                    float.Parse(lfStrMatch.Result("${W}")));

                return true;
            }
            else
            {
                // Zero is also a valid parse result ("X:0.0 Y:0.0 Z:0.0 W:0.0"), so only the
                // return value tells failure apart.
                v_lfOutput = Zero;
                return false;
            }
        }
        #endregion
        #region Static +,- Functions and Operators

        /// <summary>
        /// Adds two vectors together and stores the result in a new Vector4F.
        /// <para>Support Code: .+</para>
        /// </summary>
        /// <param name="p_lfA">First Vector to add</param>
        /// <param name="p_lfB">Second Vector to add</param>
        /// <returns>The sum of the Vectors as a new Vector4F object</returns>
        internal static Vector4F Add(Vector4F p_lfA, Vector4F p_lfB)
        {
            // The sum is component-wise and includes W: two points with W = 1 give W = 2.
            return new Vector4F(p_lfA.GetX() + p_lfB.GetX(), p_lfA.GetY() +
                p_lfB.GetY(), p_lfA.GetZ() + p_lfB.GetZ(), p_lfA.GetW() + p_lfB.GetW());
        }

        /// <summary>
        /// Adds a vector with a constant and stores the result in a new Vector4F.
        /// <para>Support Code: .+</para>
        /// </summary>
        /// <param name="p_lfV">Vector to add the constant with</param>
        /// <param name="p_fB">Constant to add</param>
        /// <returns>The sum of the Vector add and float constant as a new Vector4F object</returns>
        internal static Vector4F Add(Vector4F p_lfV, float p_fB)
        {
            // The constant is added to W too: (1,2,3,1) + 1 gives (2,3,4,2).
            return new Vector4F(p_lfV.GetX() + p_fB, p_lfV.GetY() + p_fB, p_lfV.GetZ()
                + p_fB, p_lfV.GetW() + p_fB);
        }

        /// <summary>
        /// Adds two vectors together and stores the result in an output vector.
        /// <para>Support Code: .+</para>
        /// </summary>
        /// <param name="p_lfA">Vector to add</param>
        /// <param name="p_lfB">Vector to add</param>
        /// <param name="p_lfSum">Holder for the result of the vector add</param>
        internal static void AddInto(Vector4F p_lfA, Vector4F p_lfB, ref Vector4F p_lfSum)
        {
            // The inputs are copies taken at the call, so p_lfSum may be the same variable as an
            // input: AddInto(a, b, ref a) leaves a holding a + b.
            p_lfSum.SetX(p_lfA.GetX() + p_lfB.GetX());
            p_lfSum.SetY(p_lfA.GetY() + p_lfB.GetY());
            p_lfSum.SetZ(p_lfA.GetZ() + p_lfB.GetZ());
            p_lfSum.SetW(p_lfA.GetW() + p_lfB.GetW());
        }

        /// <summary>
        /// Adds a vector with a constant and stores the result in an output vector.
        /// <para>Support Code: .+</para>
        /// </summary>
        /// <param name="p_lfV">Vector to add the constant with</param>
        /// <param name="p_fValue">Constant to add</param>
        /// <param name="p_lfSum">Vector holder for the result of the vector and constant add</param>
        internal static void AddInto(Vector4F p_lfV, float p_fValue, ref Vector4F p_lfSum)
        {
            // W is offset as well, and the target may be the same variable as the input vector.
            p_lfSum.SetX(p_lfV.GetX() + p_fValue);
            p_lfSum.SetY(p_lfV.GetY() + p_fValue);
            p_lfSum.SetZ(p_lfV.GetZ() + p_fValue);
            p_lfSum.SetW(p_lfV.GetW() + p_fValue);
        }

        /// <summary>
        /// Subtracts one vector from another and stores the result in a new Vector4F.
        /// <para>Support Code: .-</para>
        /// </summary>
        /// <param name="p_lfA">Vector as the left argument to the subtraction</param>
        /// <param name="p_lfB">Vector as the right argument to the subtraction</param>
        /// <returns>The difference of the two vectors as a new Vector4F object</returns>
        internal static Vector4F Subtract(Vector4F p_lfA, Vector4F p_lfB)
        {
            // W is subtracted as well, so two points with W = 1 give a difference with W = 0.
            return new Vector4F(p_lfA.GetX() - p_lfB.GetX(), 
                p_lfA.GetY() - p_lfB.GetY(), p_lfA.GetZ() - p_lfB.GetZ(), p_lfA.GetW() - p_lfB.GetW());
        }

        /// <summary>
        /// Subtractss a float constant from a vector and stores the result in a new Vector4F.
        /// <para>Support Code: .-</para>
        /// </summary>
        /// <param name="p_lfV">Vector as the left argument to the subtraction</param>
        /// <param name="p_fValue">Value to subtract from the vector</param>
        /// <returns>The difference of the vector and the value as a new Vector4F object</returns>
        internal static Vector4F Subtract(Vector4F p_lfV, float p_fValue)
        {
            return new Vector4F(p_lfV.GetX() - p_fValue, p_lfV.GetY() - p_fValue, 
                p_lfV.GetZ() - p_fValue, p_lfV.GetW() - p_fValue);
        }

        /// <summary>
        /// Subtracts a vector from a float constant and stores the result in a new Vector4F.
        /// <para>Support Code: .-</para>
        /// </summary>
        /// <param name="p_fValue">Value to subtract from</param>
        /// <param name="p_lfV">Vector to use for the right side of the subtraction</param>
        /// <returns>The difference of the value and the vector as a new Vector4F object</returns>
        internal static Vector4F Subtract(float p_fValue, Vector4F p_lfV)
        {
            // Operand order matters: Subtract(10, (1,2,3,4)) gives (9,8,7,6), while
            // Subtract((1,2,3,4), 10) gives (-9,-8,-7,-6).
            return new Vector4F(p_fValue - p_lfV.GetX(), p_fValue - p_lfV.GetY(), 
                p_fValue - p_lfV.GetZ(), p_fValue - p_lfV.GetW());
        }

        /// <summary>
        /// Subtracts two vectors and stores the result in an output holder vector.
        /// <para>Support Code: .-</para>
        /// </summary>
        /// <param name="p_lfA">Vector as the left argument to the subtraction</param>
        /// <param name="p_lfB">Vector as the right argument to the subtraction</param>
        /// <param name="p_lfDifference">Holder for the output difference</param>
        internal static void SubtractInto(Vector4F p_lfA, Vector4F p_lfB, ref Vector4F p_lfDifference)
        {
            // As with AddInto, the target may be one of the inputs, because the inputs were copied
            // at the call.
            p_lfDifference.SetX(p_lfA.GetX() - p_lfB.GetX());
            p_lfDifference.SetY(p_lfA.GetY() - p_lfB.GetY());
            p_lfDifference.SetZ(p_lfA.GetZ() - p_lfB.GetZ());
            p_lfDifference.SetW(p_lfA.GetW() - p_lfB.GetW());
        }

        /// <summary>
        /// Subtractss a float constant from a vector and stores the result in an output holder vector.
        /// <para>Support Code: .-</para>
        /// </summary>
        /// <param name="p_lfV">Vector as the left argument to the subtraction</param>
        /// <param name="p_fValue">Value to subtract from the vector</param>
        /// <param name="p_lfDifference">Holder for the output difference</param>
        internal static void SubtractInto(Vector4F p_lfV, float p_fValue, ref Vector4F p_lfDifference)
        {
            p_lfDifference.SetX(p_lfV.GetX() - p_fValue);
            p_lfDifference.SetY(p_lfV.GetY() - p_fValue);
            p_lfDifference.SetZ(p_lfV.GetZ() - p_fValue);
            p_lfDifference.SetW(p_lfV.GetW() - p_fValue);
        }

        /// <summary>
        /// Subtracts a vector from a float constant and stores the result in an output holder vector.
        /// <para>Support Code: .-</para>
        /// </summary>
        /// <param name="p_fValue">Value to subtract from</param>
        /// <param name="p_lfV">Vector to use for the right side of the subtraction</param>
        /// <param name="p_lfDifference">Holder for the output difference</param>
        internal static void SubtractInto(float p_fValue, Vector4F p_lfV, ref Vector4F p_lfDifference)
        {
            // The scalar is the minuend here, matching Subtract(float, Vector4F) rather than the
            // overload above.
            p_lfDifference.SetX(p_fValue - p_lfV.GetX());
            p_lfDifference.SetY(p_fValue - p_lfV.GetY());
            p_lfDifference.SetZ(p_fValue - p_lfV.GetZ());
            p_lfDifference.SetW(p_fValue - p_lfV.GetW());
        }
        #endregion

        #region Static /,* Functions and Operators (component-wise product, component-wise quotient, scalar product/quotient)

        /// <summary>
        /// Divides two vectors by each other (component wise) and stores the result in a new Vector4F.
        /// <para>Support Code: ./</para>
        /// </summary>
        /// <param name="p_lfA">Vector as the left argument to the division</param>
        /// <param name="p_lfB">Vector as the right argument to the division</param>
        /// <returns>The component wise quotient of the two vectors as a new Vector4F object</returns>
        internal static Vector4F Divide(Vector4F p_lfA, Vector4F p_lfB)
        {
            // Float division never throws. A zero divisor component gives ±infinity, or NaN when
            // the dividend is also 0: (1,0,2,0) / (0,0,1,1) = (+inf, NaN, 2, 0).
            return new Vector4F(p_lfA.GetX() / p_lfB.GetX(),
                p_lfA.GetY() / p_lfB.GetY(), p_lfA.GetZ() / p_lfB.GetZ(), p_lfA.GetW() / p_lfB.GetW());
        }

        /// <summary>
        /// Divides a vector by a float constant and stores the result in a new Vector4F.
        /// <para>Support Code: ./</para>
        /// </summary>
        /// <param name="p_lfV">Vector as the left argument to the division</param>
        /// <param name="p_fValue">Value to divide by</param>
        /// <returns>The quotient of the division as a new Vector4F object</returns>
        internal static Vector4F Divide(Vector4F p_lfV, float p_fValue)
        {
            // Dividing by 0 gives infinities or NaN in every component rather than an exception,
            // unlike Normalize.
            return new Vector4F(p_lfV.GetX() / p_fValue, p_lfV.GetY() / p_fValue,
                p_lfV.GetZ() / p_fValue, p_lfV.GetW() / p_fValue);
        }

        /// <summary>
        /// Divides a float constant by a vector and stores the result in a new Vector4F.
        /// <para>Support Code: ./</para>
        /// </summary>
        /// <param name="p_fValue">Value to divide</param>
        /// <param name="p_lfV">Vector to use as the divisor</param>
        /// <returns>The quotient of the division as a new Vector4F object</returns>
        internal static Vector4F Divide(float p_fValue, Vector4F p_lfV)
        {
            // Each component is a divisor, so any zero component on its own becomes infinity or
            // NaN: 2 / (1,2,0,4) = (2, 1, +inf, 0.5).
            return new Vector4F(p_fValue / p_lfV.GetX(), p_fValue / p_lfV.GetY(),
                p_fValue / p_lfV.GetZ(), p_fValue / p_lfV.GetW());
        }

        /// <summary>
        /// Divides two vectors by each other (component wise) and stores the result in an output holder vector.
        /// <para>Support Code: ./</para>
        /// </summary>
        /// <param name="p_lfA">Vector as the left argument to the division</param>
        /// <param name="p_lfB">Vector as the right argument to the division</param>
        /// <param name="p_lfQuotient">Holder for the output quotient</param>
        internal static void DivideInto(Vector4F p_lfA, Vector4F p_lfB, ref Vector4F p_lfQuotient)
        {
            // The target may be one of the inputs. Zero components follow the same infinity and
            // NaN rules as Divide.
            p_lfQuotient.SetX(p_lfA.GetX() / p_lfB.GetX());
            p_lfQuotient.SetY(p_lfA.GetY() / p_lfB.GetY());
            p_lfQuotient.SetZ(p_lfA.GetZ() / p_lfB.GetZ());
            p_lfQuotient.SetW(p_lfA.GetW() / p_lfB.GetW());
        }

        /// <summary>
        /// Divides a vector by a float constant and stores the result in an output vector.
        /// <para>Support Code: ./</para>
        /// </summary>
        /// <param name="p_lfV">Vector as the left argument to the division</param>
        /// <param name="p_fValue">Value to divide by</param>
        /// <param name="p_lfQuotient">Vector for the output quotient</param>
        internal static void DivideInto(Vector4F p_lfV, float p_fValue, ref Vector4F p_lfQuotient)
        {
            p_lfQuotient.SetX(p_lfV.GetX() / p_fValue);
            p_lfQuotient.SetY(p_lfV.GetY() / p_fValue);
            p_lfQuotient.SetZ(p_lfV.GetZ() / p_fValue);
            p_lfQuotient.SetW(p_lfV.GetW() / p_fValue);
        }

        /// <summary>
        /// Divides a float constant by a vector and stores the result in an output vector.
        /// <para>Support Code: ./</para>
        /// </summary>
        /// <param name="p_fValue">Value to divide</param>
        /// <param name="p_lfV">Vector to use as the divisor</param>
        /// <param name="p_lfQuotient">Vector for the output quotient</param>
        internal static void DivideInto(float p_fValue, Vector4F p_lfV, ref Vector4F p_lfQuotient)
        {
            p_lfQuotient.SetX(p_fValue / p_lfV.GetX());
            p_lfQuotient.SetY(p_fValue / p_lfV.GetY());
            p_lfQuotient.SetZ(p_fValue / p_lfV.GetZ());
            p_lfQuotient.SetW(p_fValue / p_lfV.GetW());
        }

        /// <summary>
        /// Multiplies a vector with a float constant and stores the result in a new Vector4F.
        /// <para>Support Code: .*</para>
        /// </summary>
        /// <param name="p_lfV">Vector as the left argument to the multiplication</param>
        /// <param name="p_fValue">Constant to multiply by</param>
        /// <returns>The product of the multiplication as a new Vector4F object</returns>
        internal static Vector4F Multiply(Vector4F p_lfV, float p_fValue)
        {
            // W is scaled as well, so doubling a point with W = 1 gives W = 2.
            return new Vector4F(p_lfV.GetX() * p_fValue, p_lfV.GetY() * p_fValue,
                p_lfV.GetZ() * p_fValue, p_lfV.GetW() * p_fValue);
        }

        /// <summary>
        /// Multiplies a vector with a float constant and stores the result in an output vector.
        /// <para>Support Code: .*</para>
        /// </summary>
        /// <param name="p_lfV">Vector as the left argument to the multiplication</param>
        /// <param name="p_fValue">Constant to multiply by</param>
        /// <param name="p_lfProduct">Holder for the output product</param>
        internal static void MultiplyInto(Vector4F p_lfV, float p_fValue, ref Vector4F p_lfProduct)
        {
            // The target may be the same variable as p_lfV.
            p_lfProduct.SetX(p_lfV.GetX() * p_fValue);
            p_lfProduct.SetY(p_lfV.GetY() * p_fValue);
            p_lfProduct.SetZ(p_lfV.GetZ() * p_fValue);
            p_lfProduct.SetW(p_lfV.GetW() * p_fValue);
        }

        #endregion

        #region Static Procedural Math Functions

        /// <summary>
        /// Computes the cross product of two vectors and stores the result in a new Vector4F.
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the cross product</param>
        /// <param name="p_lfB">Vector as the right side of the cross product</param>
        /// <returns>The cross product of the vectors as a new Vector4F object</returns>
        internal static Vector4F Cross(Vector4F p_lfA, Vector4F p_lfB)
        {
            // Only X, Y and Z of the inputs are used, and the result's W is always 1 whatever the
            // inputs' W. Cross(XAxis, YAxis) = (0,0,1,1), which differs from ZAxis (W = 0) under
            // ==, Dot and Length.
            return new Vector4F(p_lfA.GetY() * p_lfB.GetZ() - p_lfB.GetY() * p_lfA.GetZ(),
                                p_lfA.GetZ() * p_lfB.GetX() - p_lfB.GetZ() * p_lfA.GetX(),
                                p_lfA.GetX() * p_lfB.GetY() - p_lfB.GetX() * p_lfA.GetY(),
                                (float)1.0);
        }

        /// <summary>
        /// Computes the dot product of two vectors. (includes W)
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the dot product</param>
        /// <param name="p_lfB">Vector as the right side of the dot product</param>
        /// <returns>The dot product of the vectors as a float</returns>
        internal static float Dot(Vector4F p_lfA, Vector4F p_lfB)
        {
            // All four components count: Dot((1,2,3,1), (4,5,6,1)) = 4 + 10 + 18 + 1 = 33, not the
            // three-component 32.
            return p_lfA.GetX() * p_lfB.GetX() +
                   p_lfA.GetY() * p_lfB.GetY() +
                   p_lfA.GetZ() * p_lfB.GetZ() +
                   p_lfA.GetW() * p_lfB.GetW();
        }

        /// <summary>
        /// Computes the unary negation of the input vector and returns the result in a new Vector4F (includes W)
        /// </summary>
        /// <param name="p_lfA">The vector to negate</param>
        /// <returns>The negated vector as a new Vector4F object</returns>
        internal static Vector4F Negate(Vector4F p_lfA)
        {
            // W is negated too, so a point with W = 1 comes out with W = -1.
            return new Vector4F(-p_lfA.GetX(), -p_lfA.GetY(), -p_lfA.GetZ(), -p_lfA.GetW());
        }

        /// <summary>
        /// Checks if two vectors are equal to within a fixed epsilon value
        /// </summary>
        /// <param name="p_lfA">Vector to compare</param>
        /// <param name="p_lfB">Vector to compare</param>
        /// <returns>Returns true only if the two vectors are equal within an epsilon, false otherwise.</returns>
        internal static bool NearlyEquals(Vector4F p_lfA, Vector4F p_lfB)
        {
            // The default is a fixed absolute tolerance per component; the rules are on the
            // three-argument overload.
            return Vector4F.NearlyEquals(p_lfA, p_lfB, (float)0.0000004768371582);
        }

        /// <summary>
        /// Checks if two vectors are equal to within a given epsilon value.
        /// </summary>
        /// <param name="p_lfA">Vector to compare</param>
        /// <param name="p_lfB">Vector to compare</param>
        /// <param name="p_lfEpsAngle">Value for the Epsilon checking (each component must be within this value)</param>
        /// <returns>Returns true only if the two vectors are equal within an epsilon, false otherwise.</returns>
        internal static bool NearlyEquals(Vector4F p_lfA, Vector4F p_lfB, float p_lfEpsAngle)
        {
            // The tolerance is absolute and inclusive, and is not scaled by magnitude. Near 1000,
            // neighbouring floats are about 6.1e-5 apart, far above the default 4.77e-7, so there
            // any difference fails. A NaN component or a negative tolerance always gives false.
            return (Math.Abs(p_lfA.GetX() - p_lfB.GetX()) <= p_lfEpsAngle) &&
                   (Math.Abs(p_lfA.GetY() - p_lfB.GetY()) <= p_lfEpsAngle) &&
                   (Math.Abs(p_lfA.GetZ() - p_lfB.GetZ()) <= p_lfEpsAngle) &&
                   (Math.Abs(p_lfA.GetW() - p_lfB.GetW()) <= p_lfEpsAngle);
        }

        /// <summary>Normalizes the vector (orders itself to have a length of 1)</summary>
        internal void Normalize()
        {
            // Length includes W, so (3,4,0,1) normalizes to about (0.588, 0.784, 0, 0.196) rather
            // than keeping W = 1.
            float lfMagnitude = Length();
            // Only an exact zero length throws. Components below about 1e-23 square to 0 in float,
            // so such a vector throws too. NaN components pass this check and give NaN results.
            if (lfMagnitude == 0)
                throw new DivideByZeroException("The magnitude of '0' was experienced during normalizion!");

            // The division is done in place, so on a readonly field or on a copy returned by a
            // property, the result is lost.
            this.mfX /= lfMagnitude;
            this.mfY /= lfMagnitude;
            this.mfZ /= lfMagnitude;
            this.mfW /= lfMagnitude;
        }

        /// <summary>
        /// Gets the Vector magnitude (length).
        /// </summary>
        /// <returns>Returns the length or magnitude of the vector (not normalized)</returns>
        internal float Length()
        {
            // The squares are summed in float before widening to double. (3,4,0,0) gives 5, but
            // components above about 1.8e19 overflow: the Length of (1e20,0,0,0) is infinity, not
            // 1e20.
            return (float)(Math.Sqrt(this.mfX * this.mfX + this.mfY * this.mfY + this.mfZ * this.mfZ + this.mfW * this.mfW));
        }

        /// <summary>
        /// Gets the square of the magnitude of a vector.
        /// </summary>
        /// <returns>Returns the magnitude as a non-sqare rooted distance</returns>
        internal float LengthSquared()
        {
            // There is no square root, so for distance tests compare against r * r. The float
            // overflow is the same as in Length.
            return (this.mfX * this.mfX + this.mfY * this.mfY + this.mfZ * this.mfZ + this.mfW * this.mfW);
        }

        /// <summary>
        /// Applies a dead zone of the given size around zero to each component of the vector.
        /// </summary>
        /// <param name="p_fMax">The size of the dead zone</param>
        internal void ApplyDeadZone(float p_fMax)
        {
            // Each component is checked against the same bound on its own, not against the
            // vector's length, so the result for one axis does not depend on the others.
            this.mfX = MathUtil2.SelectWithinTolerance(this.mfX, 0, p_fMax);
            this.mfY = MathUtil2.SelectWithinTolerance(this.mfY, 0, p_fMax);
            this.mfZ = MathUtil2.SelectWithinTolerance(this.mfZ, 0, p_fMax);
            this.mfW = MathUtil2.SelectWithinTolerance(this.mfW, 0, p_fMax);
        }

        /// <summary>
        /// Applies the default dead zone around zero to each component of the vector.
        /// </summary>
        internal void ApplyDefaultDeadZone()
        {
            // Handled per component as in ApplyDeadZone, but with no caller-supplied bound.
            this.mfX = MathUtil2.SelectWithinEpsilon(this.mfX, (float)0.0);
            this.mfY = MathUtil2.SelectWithinEpsilon(this.mfY, (float)0.0);
            this.mfZ = MathUtil2.SelectWithinEpsilon(this.mfZ, (float)0.0);
            this.mfW = MathUtil2.SelectWithinEpsilon(this.mfW, (float)0.0);
        }

        /// <summary>
        /// Hash code generator for the Vector4 function.
        /// </summary>
        /// <returns>A valid hashcode for a given Vector4 object.</returns>
        public override int GetHashCode()
        {
            // XOR ignores position, so permuted vectors such as (1,2,0,0) and (2,1,0,0) hash
            // alike, as does (1,1,0,0) with Zero. Equals still separates them.
            return mfX.GetHashCode() ^ mfY.GetHashCode() ^ mfZ.GetHashCode() ^ mfW.GetHashCode();
        }

        /// <summary>
        /// Object equality (true if the object is a Vector4F with exactly the same components, false otherwise)
        /// </summary>
        /// <param name="p_lfObj">Object (must be a Vector4F) to compare with</param>
        /// <returns>True if equal, false otherwise</returns>
        public override bool Equals(object p_lfObj)
        {
            // If the input object equals this object type
            if (p_lfObj is Vector4F)
            {
                // Check and see if the components are the same with a raw comparison
                Vector4F lfVec = (Vector4F)p_lfObj;
                // The comparison is exact, with no tolerance. A NaN in any component makes a
                // vector unequal even to itself, while 0 and -0 compare equal.
                return (mfX == lfVec.GetX() && mfY == lfVec.GetY() && mfZ == lfVec.GetZ()
                    && mfW == lfVec.GetW());
            }
            else // They are not the same object type
            {
                return false;
            }
        }

        /// <summary>
        /// ToString for a Vector4
        /// </summary>
        /// <returns>String representation of a Vector4F object</returns>
        public override string ToString()
        {
            // Formatting uses the invariant culture and always writes a '.' and a fraction digit.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "X:{0:0.0#########} Y:{1:0.0#########} Z:{2:0.0#########} W:{3:0.0#########}", mfX, mfY, mfZ, mfW);
        }

        #endregion

        #region Static Operators

        /// <summary>
        /// Equality test for two Vector4F objects.
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the equality test</param>
        /// <param name="p_lfB">Vector as the right side of the equality test</param>
        /// <returns>True if the parameters are equal, false otherwise</returns>
        public static bool operator==(Vector4F p_lfA, Vector4F p_lfB)
        {
             // Object.Equals boxes both structs. The boxes are never the same reference, so the
             // result always comes from the Equals override: exact, with no epsilon.
             return Object.Equals(p_lfA, p_lfB);
        }

        /// <summary>
        /// Inquality test for two Vector4F objects.
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the inequality test</param>
        /// <param name="p_lfB">Vector as the right side of the inequality test</param>
        /// <returns>True if the parameters are not equal, false otherwise</returns>
        public static bool operator!=(Vector4F p_lfA, Vector4F p_lfB)
        {
            return !Object.Equals(p_lfA, p_lfB);
        }
        
        /// <summary>
        /// Greater than (combination) test for two Vector4F objects.
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the comparison</param>
        /// <param name="p_lfB">Vector as the right side of the comparison</param>
        /// <returns>True if each element in the left side is greater than its cooresponding element in the right side, false otherwise</returns>
        public static bool operator>(Vector4F p_lfA, Vector4F p_lfB)
        {
            // True only if every component is greater, so vectors can be unordered. For (1,2,0,0)
            // and (2,1,0,0), none of <, >, <=, >= holds, and !(a < b) does not imply a >= b.
            return (p_lfA.mfX > p_lfB.mfX && p_lfA.mfY > p_lfB.mfY && p_lfA.mfZ > p_lfB.mfZ && p_lfA.mfW > p_lfB.mfW);
        }

        /// <summary>
        /// Less than (combination) test for two Vector4F objects.
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the comparison</param>
        /// <param name="p_lfB">Vector as the right side of the comparison</param>
        /// <returns>True if each element in the left side is less than its cooresponding element in the right side, false otherwise</returns>
        public static bool operator<(Vector4F p_lfA, Vector4F p_lfB)
        {
            return (p_lfA.mfX < p_lfB.mfX && p_lfA.mfY < p_lfB.mfY && p_lfA.mfZ < p_lfB.mfZ && p_lfA.mfW < p_lfB.mfW);
        }

        /// <summary>
        /// Greater than or equal to (combination) test for two Vector4F objects.
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the comparison</param>
        /// <param name="p_lfB">Vector as the right side of the comparison</param>
        /// <returns>True if each element in the left side is greater than or equal to its cooresponding element in the right side, false otherwise</returns>
        public static bool operator>=(Vector4F p_lfA, Vector4F p_lfB)
        {
            // Also true for equal vectors, where > is false.
            return (p_lfA.mfX >= p_lfB.mfX && p_lfA.mfY >= p_lfB.mfY && p_lfA.mfZ >= p_lfB.mfZ && p_lfA.mfW >= p_lfB.mfW);
        }

        /// <summary>
        /// Less than equal to (combination) test for two Vector4F objects.
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the comparison</param>
        /// <param name="p_lfB">Vector as the right side of the comparison</param>
        /// <returns>True if each element in the left side is less than or equal to its cooresponding element in the right side, false otherwise</returns>
        public static bool operator<=(Vector4F p_lfA, Vector4F p_lfB)
        {
            return (p_lfA.mfX <= p_lfB.mfX && p_lfA.mfY <= p_lfB.mfY && p_lfA.mfZ <= p_lfB.mfZ && p_lfA.mfW <= p_lfB.mfW);
        }

        /// <summary>
        /// Unary negative operator
        /// </summary>
        /// <param name="p_lfV">The vector to negate</param>
        /// <returns>The negated vector as a new Vector4F object</returns>
        public static Vector4F operator-(Vector4F p_lfV)
        {
            return Vector4F.Negate(p_lfV);
        }

        /// <summary>
        /// Adds two vectors
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the add operation</param>
        /// <param name="p_lfB">Vector as the right side of the add operation</param>
        /// <returns>The sum of the Vectors as a new Vector4F object</returns>
        public static Vector4F operator+(Vector4F p_lfA, Vector4F p_lfB)
        {
            return Vector4F.Add(p_lfA, p_lfB);
        }

        /// <summary>
        /// Adds a vector with a constant
        /// <para>Support Code: .+</para>
        /// </summary>
        /// <param name="p_lfV">Vector to add the constant with</param>
        /// <param name="p_fB">Constant to add</param>
        /// <returns>The sum of the Vector add and float constant as a new Vector4F object</returns>
        public static Vector4F operator +(Vector4F p_lfV, float p_fB)
        {
            return Add(p_lfV, p_fB);
        }


        /// <summary>
        /// Adds a float constant to a vector.
        /// </summary>
        /// <param name="p_fValue">The value to add to the vector</param>
        /// <param name="p_lfV">The vector to add the value to</param>
        /// <returns>The sum of the vector and value</returns>
        public static Vector4F operator +(float p_fValue, Vector4F p_lfV)
        {
            // Addition commutes, so the operands are swapped onto the (vector, float) overload.
            return Add(p_lfV, p_fValue);
        }

        /// <summary>
        /// Subtracts one vector from another
        /// </summary>
        /// <param name="p_lfA">Vector as the left side of the subtraction operation</param>
        /// <param name="p_lfB">Vector as the right side of the subtraction operation</param>
        /// <returns>The difference of the two vectors as a new Vector4F object</returns>
        public static Vector4F operator-(Vector4F p_lfA, Vector4F p_lfB)
        {
            return Subtract(p_lfA, p_lfB);
        }

        /// <summary>
        /// Subtracts a float constant from a vector
        /// </summary>
        /// <param name="p_lfV">Vector as the left side of the subtraction operation</param>
        /// <param name="p_fValue">Value to subtract from vector</param>
        /// <returns>The difference of the vector and value as a new Vector4F object</returns>
        public static Vector4F operator -(Vector4F p_lfV, float p_fValue)
        {
            return Subtract(p_lfV, p_fValue);
        }

        
        /// <summary>
        /// Subtracts a vector from a float constant.
        /// <para>Support Code: .-</para>
        /// </summary>
        /// <param name="p_fValue">Value to subtract from</param>
        /// <param name="p_lfV">Vector to subtract</param>
        /// <returns>The difference of the float and the vector as a new Vector4F object</returns>
        public static Vector4F operator -(float p_fValue, Vector4F p_lfV)
        {
            // Subtraction does not commute, so 10 - v needs its own overload and differs from v -
            // 10.
            return Subtract(p_fValue, p_lfV);
        }

        /// <summary>
        /// Multiplies a vector with a float constant (scalar product) and returns the result.
        /// </summary>
        /// <param name="p_lfV">The vector to be multiplied (always the left side of *)</param>
        /// <param name="p_fScalar">The scalar (always the right side of *)</param>
        /// <returns>The product of the multiplication as a new Vector4F object</returns>
        public static Vector4F operator*(Vector4F p_lfV, float p_fScalar)
        {
            return Vector4F.Multiply(p_lfV, p_fScalar);
        }

        /// <summary>
        /// Multiplies a vector with a float constant (scalar product) and returns the result.
        /// </summary>
        /// <param name="p_fScalar">The scalar (always the left side of *)</param>
        /// <param name="p_lfV">The vector to be multiplied (always the right side of *)</param>
        /// <returns>The product of the multiplication as a new Vector4F object</returns>
        public static Vector4F operator *(float p_fScalar, Vector4F p_lfV)
        {
            // Multiplication commutes, so both operand orders share Multiply(vector, float).
            return Vector4F.Multiply(p_lfV, p_fScalar);
        }

        /// <summary>
        /// Divides a vector by a float constant
        /// </summary>
        /// <param name="p_lfV">The vector to be divided (always the left side of /)</param>
        /// <param name="p_fDivisor">The divisor (always the right side of /)</param>
        /// <returns>The quotient of the division as a new Vector4F object</returns>
        public static Vector4F operator/(Vector4F p_lfV, float p_fDivisor)
        {
            // There is no zero check: dividing by 0 gives infinities or NaN, as in Divide.
            return Vector4F.Divide(p_lfV, p_fDivisor);
        }

        /// <summary>
        /// Divides a float constant by a vector
        /// </summary>
        /// <param name="p_fDividend">A float value to use as the dividend</param>
        /// <param name="p_lfA">A vector to use as the divisor</param>
        /// <returns>The dividend / A as a new Vector4F object</returns>
        public static Vector4F operator /(float p_fDividend, Vector4F p_lfA)
        {
            return Divide(p_fDividend, p_lfA);
        }
        #endregion

        #region Vector Element Accessor Methods

        /// <summary>
        /// Gets the element at the given index (where 0 == X, and W == 3)
        /// </summary>
        /// <param name="v_nIndex">The index of the element to retrieve</param>
        /// <returns>The element</returns>
        internal float GetComponent(int v_nIndex)
        {
            // Indices outside 0 to 3, including negatives, throw IndexOutOfRangeException.
            switch (v_nIndex)
            {
                case 0:
                    return this.mfX;
                case 1:
                    return this.mfY;
                case 2:
                    return this.mfZ;
                case 3:
                    return this.mfW;
                default:
                    throw new IndexOutOfRangeException();
            }
        }


        /// <summary>
        /// Sets the element at the given index (where 0 == X, and W == 3)
        /// </summary>
        /// <param name="v_nIndex">The index of the element to set</param>
        /// <param name="v_fValue">The floating point value to set the element to</param>
        internal void SetComponent(int v_nIndex, float v_fValue)
        {
            // Same index range as GetComponent. The write is in place, with the same copy caveat
            // as the setters.
            switch (v_nIndex)
            {
                case 0:
                    this.mfX = v_fValue;
                    break;
                case 1:
                    this.mfY = v_fValue;
                    break;
                case 2:
                    this.mfZ = v_fValue;
                    break;
                case 3:
                    this.mfW = v_fValue;
                    break;
                default:
                    throw new IndexOutOfRangeException();
            }
        }
        #endregion

        #region Conversion Functions

        /// <summary>
        /// Casts a Vector4F object to an array of floating point numbers (Cast-level operator)
        /// </summary>
        /// <param name="p_lfIn">Vector4F object for the cast</param>
        /// <returns>The converted Vector4F object as an array of floats</returns>
        public static explicit operator float[](Vector4F p_lfIn)
        {
            // A new array is made on each call, so writing to it never changes the vector.
            float[] lfXYZ = new float[4];

            lfXYZ[0] = p_lfIn.GetX();
            lfXYZ[1] = p_lfIn.GetY();
            lfXYZ[2] = p_lfIn.GetZ();
            lfXYZ[3] = p_lfIn.GetW();

            return lfXYZ;
        }

        /// <summary>
        /// Casts a Vector4F object to a generic, indexable collection (List) of floating point numbers.
        /// </summary>
        /// <param name="p_lfIn">Vector4F object for the cast</param>
        /// <returns>The converted Vector4F object as a Generic list of Floats</returns>
        public static explicit operator List<float>(Vector4F p_lfIn)
        {
            // Capacity 4 avoids regrowth. The list is independent of the vector.
            List<float> flLst = new List<float>(4);
            flLst.Add(p_lfIn.GetX());
            flLst.Add(p_lfIn.GetY());
            flLst.Add(p_lfIn.GetZ());
            flLst.Add(p_lfIn.GetW());
            return flLst;
        }

        /// <summary>
        /// Casts a Vector4F object to a generic iterable enumeration collection (LinkedList) of floating point numbers.
        /// </summary>
        /// <param name="p_lfIn">Vector4F object for the cast</param>
        /// <returns>The converted Vector4F object as a Generic LinkedList of Floats</returns>
        public static explicit operator LinkedList<float>(Vector4F p_lfIn)
        {
            // Order from First to Last is X, Y, Z, W.
            LinkedList<float> flLst = new LinkedList<float>();
            flLst.AddLast(p_lfIn.GetX());
            flLst.AddLast(p_lfIn.GetY());
            flLst.AddLast(p_lfIn.GetZ());
            flLst.AddLast(p_lfIn.GetW());
            return flLst;
        }
        #endregion
    }
}
