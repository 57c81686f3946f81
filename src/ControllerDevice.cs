using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps one virtual joystick device line; holds the axis and button state that SendReport packs
/// into a single write per call.
/// </summary>
internal sealed class ControllerDevice
  : IDisposable
{
  #region Members

  protected IntPtr DeviceHandle; // Handle used to access file at location specified by fileLocation
  protected string DevicePath; // File name/location
  protected uint DeviceIndex; // virtualDeviceIndex

  protected float[] AxisValues; // analogAxisStates
  protected bool[] ButtonStates; // digitalAxisStates

  protected byte[] OutputBuffer; // fileWriteBytes

  #endregion Members

  #region Functions

  [DllImport("Kernel32.dll", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
  protected static extern IntPtr CreateFile(string fileLocation, [MarshalAs(UnmanagedType.U4)] FileAccess fileAccess, [MarshalAs(UnmanagedType.U4)] FileShare fileShare, IntPtr lpSecurityAttributes, [MarshalAs(UnmanagedType.U4)] FileMode fileMode, int overlapped, IntPtr lpTemplate);


  [DllImport("Kernel32.dll", EntryPoint = "DeviceIoControl", CharSet = CharSet.Auto, SetLastError = true)]
  protected static extern uint DeviceIoControl(IntPtr handleToDevice, uint ioControlCode, byte[] doubleByteBuffer, int bufferSize, ref Int64 inputBuffer, int inputBufferSize, ref int doubleByteBufferReturnCount, IntPtr ignore);


  [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
  protected static extern bool CloseHandle(IntPtr hObject);


  #endregion Functions

  #region Methods

  internal ControllerDevice(uint deviceIndex, uint maxAxes, uint maxButtons)
  {
    OpenIndex(deviceIndex, maxAxes, maxButtons);
  }

  internal ControllerDevice(string fileLocation, uint maxAxes, uint maxButtons)
  {
    OpenPath(fileLocation, maxAxes, maxButtons);
  }

  protected uint BuildControlCode(uint deviceID, uint controlID, uint pageID, uint sliderID)
  {
    // Packs the fields into one control code: device in bits 16 and up, slider at bit 14, control
    // at bit 2, page in the low two bits. BuildControlCode(0x22, 0, 0, 0) gives 0x220000.
    return (deviceID << 16) | (sliderID << 14) | (controlID << 2) | (pageID);
  }

  ~ControllerDevice()
  {
    // Finalizer path only closes the native handle, because the arrays are managed and need no
    // release here.
    ReleaseHandle(false);
  }

  protected void OpenPath(string fileLocation, uint maxAxes, uint maxButtons)
  {
    // Arrays must exist before ClearAxes and ClearButtons, which index them without a null check.
    this.ResizeAxes(maxAxes); // Resize/initialize axis storage array
    this.ResizeButtons(maxButtons); // Resize/initialize button storage array

    this.ClearAxes(); // Reset all axes to default values
    this.ClearButtons(); // Reset all buttons to default values

    DevicePath = fileLocation;
  }

  protected void OpenIndex(uint deviceIndex, uint maxAxes, uint maxButtons)
  {
    DeviceIndex = deviceIndex;
    // The device path is a fixed prefix followed by the decimal index, the same form
    // IsIndexPresent probes.
    this.OpenPath(StringDecoder.Decode(-1375293936) + deviceIndex.ToString(), maxAxes, maxButtons);
  }

  /// <summary>
  /// Maps -1..1 to 1..0x7fff around a centre of 0x4000. 0 gives 0x4000, 1 gives 0x7fff, -1 gives 1;
  /// values outside the range are clamped.
  /// </summary>
  protected uint ToRawValue(float axisVal)
  {
    // Given a -1f..1f range, translate this to the vJoy axis value,
    // which is 1u..32767u.
    long output = 0x4000 + ((Int32)(axisVal * (Int16)0x3fff));

    if (output < 0x1)
    {
      output = 0x1;
    }

    if (output > 0x7fff)
    {
      output = 0x7fff;
    }

    return (uint)output;
  }

  /// <summary>
  /// Writes the whole axis and button state as one buffer. With fileReset set it may open a closed
  /// handle, and after a failed write it reopens and retries once, passing false so the retry
  /// cannot recurse again.
  /// </summary>
  protected unsafe bool SendReport(bool fileReset)
  {
    if (!this.IsOpen()) // If there is no handle
    {
      if (fileReset) // Trigger one file open attempt
      {
        this.TryOpen();
      }
    }

    if (this.IsOpen()) // If there is a handle
    {
      int analogItemCount = AxisValues.Length;
      int digitalItemCount = ButtonStates.Length;

      int analogByteSpanCount = analogItemCount * 4;

      // Layout: 4 header bytes, 1 axis count byte, 4 bytes per axis, 1 button count byte, 1 byte
      // per button. Two axes and three buttons give 4+1+8+1+3 = 15 bytes.
      int totalBytes = analogByteSpanCount + digitalItemCount + 6; // 4 byte header + analog data span count byte  + digital item count byte + analog data + digital data

      // The buffer is reused between calls and rebuilt only when the axis or button count has
      // changed.
      if ((OutputBuffer == null) || (OutputBuffer.Length != totalBytes)) // If invalid buffer/buffer miss-sized
      {
        OutputBuffer = new byte[(analogItemCount * 4) + digitalItemCount + 6]; // Create a new buffer
      }

      // Save axis and button values to the buffer
      fixed (byte* currentByteFixedPtr = OutputBuffer)
      {
        // Header
        *((Int32 *) currentByteFixedPtr) = 1398030659;

        // Number of analog axis values
        *(currentByteFixedPtr + 4) = (byte)analogItemCount;

        // Number of digital axis bytes
        currentByteFixedPtr[5 + analogByteSpanCount] = (byte)digitalItemCount;

        // Write out analog axis values
        for (int i = 0; i < analogItemCount; i++) // For each analog axis
        {
          *(Int32*)(currentByteFixedPtr + 5 + (i << 2)) = (Int32)ToRawValue(AxisValues[i]);
        }
          
        // Write out button values
        for (int i = 0; i < digitalItemCount; i++) // For each button
        {
          *(currentByteFixedPtr + 6 + analogByteSpanCount + i) = (byte)(ButtonStates[i] ? 0x1 : 0x0);
        }
      }

      // Send output to vJoy
      Int64 junk2 = 0;
      int junk3 = 0;

      // A zero return means the write failed, which leads to the single reopen-and-retry below.
      uint brr = DeviceIoControl(DeviceHandle, BuildControlCode(0x22, 0x0, 0x0, 0x0), OutputBuffer, totalBytes, ref junk2, 0, ref junk3, IntPtr.Zero);

      if ((fileReset) && (brr == 0x0) && (this.Reopen()))
      {
        return this.SendReport(false);
      }

      return brr != 0x0;
    } // If there is a handle

    return false; // There is no handle/no such file
  }

  #endregion Methods

  #region Static

  /// <summary>
  /// Probes indexes 0 up to but not including the stop value, so the result comes out in ascending
  /// order.
  /// </summary>
  internal static List<uint> FindDevices(uint deviceID_testStop) // Get a sorted list of the virtual device IDs present
  {
    List<uint> devInfo = new List<uint>();

    for (uint i = 0x0; i < deviceID_testStop; i++) // For the possible device handles to test
    {
      if (IsIndexPresent(i))
      {
        devInfo.Add(i);
      }
    }

    return devInfo;
  }

  internal static bool CanOpen(string testFilePath)
  {
    // A throwaway instance with no axes or buttons; disposing it closes any handle the probe
    // opened.
    using (ControllerDevice currentVJoyDevice = new ControllerDevice(testFilePath, 0x0, 0x0))
    {
      return currentVJoyDevice.TryOpen();
    }
  }

  internal static bool IsIndexPresent(uint deviceID)
  {
    return CanOpen(StringDecoder.Decode(-1375293936) + deviceID.ToString());
  }

  #endregion Static

  #region Setters/Getters

  internal void ClearAxes()
  {
    for (int i = 0; i < AxisValues.Length; i++)
    {
      AxisValues[i] = 0f;
    }
  }

  internal void ClearButtons()
  {
    for (int i = 0; i < ButtonStates.Length; i++)
    {
      ButtonStates[i] = false;
    }
  }

  // Handle Management

  /// <summary>Attempts to open or reopen the vJoy line, returning success.</summary>
  internal bool TryOpen()
  {
    if (!this.IsOpen()) // If no file is open
    {
      try
      {
        // The Win32 call reports failure with an invalid handle value rather than an exception,
        // and IsOpen treats that value as closed.
        DeviceHandle = CreateFile(StringDecoder.Decode(-1375293919) + DevicePath, FileAccess.Write, FileShare.Write, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero); // Attempt to open the file
      }
      catch
      {
        DeviceHandle = IntPtr.Zero;
      }
    }

    return this.IsOpen();
  }

  internal bool Flush()
  {
    return this.SendReport(true);
  }

  internal bool Reopen()
  {
    // Closing first is needed because TryOpen does nothing while a handle is still held.
    this.CloseDevice();
    return this.TryOpen();
  }

  internal bool CloseDevice()
  {
    if (this.IsOpen()) // If the handle is valid
    {
      CloseHandle(DeviceHandle); // Close any open file
      DeviceHandle = IntPtr.Zero; // Mark the file as closed
    }

    return !this.IsOpen();
  }

  internal uint GetIndex()
  {
    return DeviceIndex;
  }

  internal uint GetAxisCount()
  {
    if (AxisValues == null)
    {
      return 0;
    }

    return (uint)AxisValues.Length;
  }

  internal void ResizeAxes(uint analogAxisCount)
  {
    // Values at indexes that exist in both sizes are kept; growing adds zeros and shrinking drops
    // the tail.
    float[] oldAxes = AxisValues; // Save a reference to the old (possibly null) array so we can copy out values that may still be relevant
    AxisValues = new float[analogAxisCount]; // Resize the primary array

    if (oldAxes != null)
    {
      for (int i = 0; i < Math.Min(analogAxisCount, oldAxes.Length); i++) // For each of the axis values which will still exist in the new array
      {
        AxisValues[i] = oldAxes[i]; // Update the new-sized array with the old axis value
      }
    }
  }

  internal uint GetButtonCount()
  {
    if (ButtonStates == null)
    {
      return 0;
    }

    return (uint)ButtonStates.Length;
  }

  internal void ResizeButtons(uint digitalAxisCount)
  {
    bool[] oldAxes = ButtonStates; // Save a reference to the old (possibly null) array so we can copy out values that may still be relevant
    ButtonStates = new bool[digitalAxisCount]; // Resize the primary array

    if (oldAxes != null)
    {
      for (int i = 0; i < Math.Min(digitalAxisCount, oldAxes.Length); i++) // For each of the button values which will still exist in the new array
      {
        ButtonStates[i] = oldAxes[i]; // Update the new-sized array with the old button value
      }
    }
  }

  internal float[] GetAxes()
  {
    return AxisValues;
  }

  internal bool[] GetButtons()
  {
    return ButtonStates;
  }

  internal bool IsOpen()
  {
    // Both zero and -1 (the invalid handle value) count as closed.
    return (DeviceHandle != IntPtr.Zero) && (DeviceHandle != new IntPtr(-1));
  }

  internal void SetOpen(bool updateStatus)
  {
    if (updateStatus != this.IsOpen())
    {
      if (updateStatus)
      {
        this.TryOpen();
      }
      else
      {
        this.CloseDevice();
      }
    }
  }

  #endregion Setters/Getters

  #region Disposal

  public void Dispose()
  {
    ReleaseHandle(true);
    GC.SuppressFinalize(this);
  }

  protected void ReleaseHandle(bool managedDisposal)
  {
    this.CloseDevice();
  }

  #endregion Disposal
}
