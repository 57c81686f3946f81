using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Keeps the mapping tables and the controllers that feed them, and runs the mapping pump: every
/// frame it runs the controllers' before-mapping hooks, turns each table's input values into
/// joystick, key and mouse output, runs the after-mapping hooks and sends each joystick its state.
/// A controller writes input values only while it holds its table's lock, which the pump takes for
/// the whole frame.
/// </summary>
internal static class MappingRegistry
{
  /// <summary>
  /// Virtual joysticks are numbered 1 to 16.
  /// </summary>
  private const uint MaxDevices = 16;

  /// <summary>
  /// Enough axes and buttons for every default binding (axes up to 13, buttons up to 19).
  /// </summary>
  private const uint DefaultAxes = 16;
  private const uint DefaultButtons = 32;

  /// <summary>
  /// One frame per remote report period (100 reports a second).
  /// </summary>
  private const int FramePeriod = 10;

  private static readonly object registryLock = new object();
  private static List<MapperSettings> registeredMappings = new List<MapperSettings>();
  private static List<IWiiMouseDevice> registeredControllers = new List<IWiiMouseDevice>();
  private static Thread pumpThread;

  internal static void RegisterMappings(MapperSettings mappings)
  {
    lock (registryLock)
    {
      if (!registeredMappings.Contains(mappings))
      {
        registeredMappings.Add(mappings);
      }
      if (pumpThread == null)
      {
        pumpThread = new Thread(new ThreadStart(RunPump));
        pumpThread.IsBackground = true;
        pumpThread.Start();
      }
    }
  }

  internal static void UnregisterMappings(MapperSettings mappings)
  {
    lock (registryLock)
    {
      registeredMappings.Remove(mappings);
    }
  }

  internal static void RegisterController(IWiiMouseDevice controller)
  {
    lock (registryLock)
    {
      if (!registeredControllers.Contains(controller))
      {
        registeredControllers.Add(controller);
      }
    }
  }

  internal static void UnregisterController(IWiiMouseDevice controller)
  {
    lock (registryLock)
    {
      registeredControllers.Remove(controller);
    }
  }

  /// <summary>
  /// Does not wait: false means the pump is using the table and this report's values are dropped.
  /// </summary>
  internal static bool TryLockMappings(MapperSettings mappings)
  {
    return Monitor.TryEnter(mappings);
  }

  internal static void UnlockMappings(MapperSettings mappings)
  {
    Monitor.Exit(mappings);
  }

  /// <summary>
  /// One default joystick for each virtual joystick present, in ascending order.
  /// </summary>
  internal static IEnumerable<ControllerDevice> CreateDefaultMappings()
  {
    foreach (uint index in ControllerDevice.FindDevices(MaxDevices + 1))
    {
      yield return CreateDefaultDevice(index);
    }
  }

  /// <summary>
  /// A joystick with the default axis and button counts.
  /// </summary>
  internal static ControllerDevice CreateDefaultDevice(uint index)
  {
    return new ControllerDevice(index, DefaultAxes, DefaultButtons);
  }

  /// <summary>
  /// Runs frames until no table is registered; RegisterMappings starts it again.
  /// </summary>
  private static void RunPump()
  {
    while (true)
    {
      MapperSettings[] mappings;
      IWiiMouseDevice[] controllers;
      lock (registryLock)
      {
        if (registeredMappings.Count == 0)
        {
          pumpThread = null;
          return;
        }
        mappings = registeredMappings.ToArray();
        controllers = registeredControllers.ToArray();
      }
      RunFrame(mappings, controllers);
      Thread.Sleep(FramePeriod);
    }
  }

  private static void RunFrame(MapperSettings[] mappings, IWiiMouseDevice[] controllers)
  {
    foreach (MapperSettings settings in mappings)
    {
      Monitor.Enter(settings);
    }
    try
    {
      foreach (IWiiMouseDevice controller in controllers)
      {
        controller.ExecuteBeforeMappings();
      }
      foreach (MapperSettings settings in mappings)
      {
        settings.Commit();
      }
      foreach (IWiiMouseDevice controller in controllers)
      {
        controller.ExecuteAfterMappings();
      }
      foreach (MapperSettings settings in mappings)
      {
        settings.CommitChanges();
      }
    }
    catch
    {
      // A fault in one frame (a script, a binding) must not stop the pump; the next frame tries
      // again.
    }
    finally
    {
      foreach (MapperSettings settings in mappings)
      {
        Monitor.Exit(settings);
      }
    }
  }
}
