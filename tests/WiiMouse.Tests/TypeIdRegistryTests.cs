using System;
using System.Runtime.InteropServices;
using Xunit;

// The id <-> struct type map the named-pipe protocol frames its messages with.
public class TypeIdRegistryTests
{
  [StructLayout(LayoutKind.Sequential)]
  struct Pair { public int A; public int B; }

  [Fact]
  public void RegisteredTypeIsFoundAndDecodedFromItsFrame()
  {
    var reg = new TypeIdRegistry();
    reg.Register(7, typeof(Pair));
    Assert.True(reg.TryGetId(new Pair(), out uint id));
    Assert.Equal(7u, id);

    var frame = new byte[12];
    BitConverter.GetBytes(7u).CopyTo(frame, 0);
    BitConverter.GetBytes(5).CopyTo(frame, 4);
    BitConverter.GetBytes(-9).CopyTo(frame, 8);
    Assert.True(reg.TryDeserialize(frame, frame.Length, out object msg, out Type type, out uint msgId));
    Assert.Equal(typeof(Pair), type);
    Assert.Equal(5, ((Pair)msg).A);
    Assert.Equal(-9, ((Pair)msg).B);

    // A payload shorter than the struct leaves the rest zeroed.
    BitConverter.GetBytes(77).CopyTo(frame, 8);
    Assert.True(reg.TryDeserialize(frame, 8, out msg, out type, out msgId));
    Assert.Equal(0, ((Pair)msg).B);

    BitConverter.GetBytes(8u).CopyTo(frame, 0);
    Assert.False(reg.TryDeserialize(frame, frame.Length, out msg, out type, out msgId));
  }

  [Fact]
  public void IdZeroIsRejectedAndUnregisterRemovesBothWays()
  {
    var reg = new TypeIdRegistry();
    Assert.ThrowsAny<Exception>(() => reg.Register(0, typeof(Pair)));
    reg.Register(3, typeof(Pair));
    Assert.False(reg.UnregisterPair(4, typeof(Pair)));
    Assert.True(reg.UnregisterId(3));
    Assert.False(reg.TryGetId(new Pair(), out _));
    Assert.False(reg.UnregisterType(typeof(Pair)));
  }
}
