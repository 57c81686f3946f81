using System;
using System.Runtime.InteropServices;

namespace WiimoteLib
{
    #region Wiimote API Structures

    /// <summary>
    /// Specifies a Gyro Sample. (only available on Wiimote Plus and above, otherwise the model should be Wiimote Plus upgraded..)
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal struct Gyro3
    {
        /// <summary>Gyro yaw delta sample. (z rate/speed, up-down rotate axis relative to top, off top of wiimote)</summary>
        [MarshalAs(UnmanagedType.U4)] 
        internal Int32 Yaw;

        /// <summary>Gyro pitch (y rate/speed, front-back rotate axis, straight off aimpoint for B-button)</summary>
        [MarshalAs(UnmanagedType.U4)] 
        internal Int32 Pitch;

        /// <summary>Gyro roll delta sample. (x rate/speed, left-right rotate axis, off left of wiimote)</summary>
        [MarshalAs(UnmanagedType.U4)] 
        internal Int32 Roll;

        /// <summary>ToString for the Gyro3 structure</summary>
        public override string ToString()
        {
            // Formatted with the current culture; ToFormattedString gives a culture-independent
            // form.
            return String.Format( "{0},{1},{2}", Yaw, Pitch, Roll );
        }

        /// <summary>ToString returns an invariant culture (proper decimal format) version of the data in this object</summary>
        internal string ToFormattedString()
        {
            // The invariant culture keeps ',' usable only as the field separator.
            return String.Format( System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", Yaw, Pitch, Roll);
        }
    }

    /// <summary>
    /// Specifies a Gyro Sample. (only available on Wiimote Plus, use Wiimote Plus upgrade if this is un-available).
    /// Values are in float form.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal struct Gyro3F
    {
        /// <summary>Gyro yaw delta sample. (z rate/speed, up-down rotate axis relative to top, off top of wiimote)</summary>
        [MarshalAs(UnmanagedType.R4)]
        internal float Yaw;

        /// <summary>Gyro pitch (y rate/speed, front-back rotate axis, straight off aimpoint for B-button)</summary>
        [MarshalAs(UnmanagedType.R4)]
        internal float Pitch;

        /// <summary>Gyro roll delta sample. (x rate/speed, left-right rotate axis, off left of wiimote)</summary>
        [MarshalAs(UnmanagedType.R4)]
        internal float Roll;

        /// <summary>ToString for the Gyro3F structure</summary>
        public override string ToString()
        {
            return String.Format( "{0},{1},{2}", Yaw, Pitch, Roll ); // This should always be a decimal-valued output.
        }

        /// <summary>ToString returns an invariant culture (proper decimal format) version of the data in this object</summary>
        internal string ToFormattedString()
        {
            // Yaw 1.5, Pitch -2 and Roll 0.25 give "1.5,-2,0.25" in any culture. The plain
            // ToString under a culture with a ',' decimal separator would give "1,5,-2,0,25",
            // where the fields cannot be told apart.
            return String.Format( System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", Yaw, Pitch, Roll );
        }
    }

    /// <summary>
    /// Specifies an individual IR Sensor reading
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal struct IRSensor
    {
        /// <summary>Raw, integer coordinates for the IRSensor reading</summary>
        [MarshalAs(UnmanagedType.Struct)] 
        internal Point RawPosition;

        /// <summary>Normalized sets of floating point coordinates for the IRSensor reading.</summary>
        [MarshalAs(UnmanagedType.Struct)] 
        internal PointF Position;

        /// <summary>The size of the IRSensor reading (bounds of the sensor)</summary>
        [MarshalAs(UnmanagedType.I4)] 
        internal int Size;

        /// <summary>Whether or not the IRSensor reading was found</summary>
        [MarshalAs(UnmanagedType.U1)] 
        internal bool Found;

        /// <summary>ToString of the IRSensor structure, returns a string of the form: POSITION SIZE FLAG</summary>
        public override string ToString()
        {
            // Position renders as "x,y" itself, so the result has four comma-separated fields, for
            // example "0.5,0.25,3,True".
            return String.Format("{0},{1},{2}", Position, Size, Found);
        }

        /// <summary>ToString returns an invariant culture (proper decimal format) version of the data in this object</summary>
        internal string ToFormattedString()
        {
            return String.Format( System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", Position.ToFormattedString(), Size, Found );
        }
    }


    /// <summary>
    /// [int,int] 2-tuple structure for storing a 2d point.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal struct Point
    {
        /// <summary>x coordinate of the 2 tuple.</summary>
        [MarshalAs(UnmanagedType.I4)] 
        internal int X;

        /// <summary>y coordinate of the 2 tuple.</summary>
        [MarshalAs(UnmanagedType.I4)] 
        internal int Y;

        /// <summary>ToString of the Point structure, returns a string of the form: X Y</summary>
        public override string ToString()
        {
            return String.Format("{0},{1}", X, Y);
        }

        /// <summary>ToString returns an invariant culture (proper decimal format) version of the data in this object</summary>
        internal string ToFormattedString()
        {
            return String.Format( System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }

    }

    /// <summary>
    /// [int,int,int] 3-tuple structure for storing a 3d point.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal struct Point3
    {
        /// <summary>x coordinate of the 3 tuple.</summary>
        [MarshalAs(UnmanagedType.I4)] 
        internal int X;

        /// <summary>y coordinate of the 3 tuple.</summary>
        [MarshalAs(UnmanagedType.I4)] 
        internal int Y;

        /// <summary>z coordinate of the 3 tuple.</summary>
        [MarshalAs(UnmanagedType.I4)] 
        internal int Z;

        /// <summary>ToString of the Point3 structure, returns a string of the form: X Y Z</summary>
        public override string ToString()
        {
            return String.Format("{0},{1},{2}", X, Y, Z);
        }

        /// <summary>ToString returns an invariant culture (proper decimal format) version of the data in this object</summary>
        internal string ToFormattedString()
        {
            return String.Format( System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z );
        }
    }

    /// <summary>
    /// [float,float,float] 3-tuple structure for storing a 3d (continuum) point.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal struct Point3F
    {
        /// <summary>x coordinate of the 3 tuple.</summary>
        [MarshalAs(UnmanagedType.R4)] 
        internal float X;

        /// <summary>y coordinate of the 3 tuple.</summary>
        [MarshalAs(UnmanagedType.R4)] 
        internal float Y;

        /// <summary>z coordinate of the 3 tuple.</summary>
        [MarshalAs(UnmanagedType.R4)] 
        internal float Z;

        /// <summary>ToString of the Point3F structure, returns a string of the form: X Y Z</summary>
        public override string ToString()
        {
            // Current-culture output; under a ',' decimal separator, the float fields can run
            // together with the separators.
            return String.Format( "{0},{1},{2}", X, Y, Z );
        }

        /// <summary>ToString returns an invariant culture (proper decimal format) version of the data in this object</summary>
        internal string ToFormattedString()
        {
            return String.Format( System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z );
        }
    }

    /// <summary>
    /// [float,float] 2-tuple structure for storing a 2d (continuum) point.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    internal struct PointF
    {
        /// <summary>x coordinate of the 2 tuple.</summary>
        [MarshalAs(UnmanagedType.R4)]
        internal float X;

        /// <summary>y coordinate of the 2 tuple.</summary>
        [MarshalAs(UnmanagedType.R4)] 
        internal float Y;

        /// <summary>ToString of the PointF structure, returns a string of the form: X Y</summary>
        public override string ToString()
        {
            // Current-culture output; with a ',' decimal separator, 0.5 and 0.25 would come out as
            // "0,5,0,25".
            return String.Format("{0},{1}", X, Y);
        }

        /// <summary>ToString returns an invariant culture (proper decimal format) version of the data in this object</summary>
        internal string ToFormattedString()
        {
            return String.Format( System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", X, Y );
        }
    }

    #endregion
}
