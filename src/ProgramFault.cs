using System;

[Serializable()]
sealed class ProgramFault : ChannelException {
    internal ProgramFault() :
        base("Invalid Lua format!")
    {
    }

}
