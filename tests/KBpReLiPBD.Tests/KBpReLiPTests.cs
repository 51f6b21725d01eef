using System;
using System.Runtime.InteropServices;
using KBpReLiPBD;
using Xunit;

public class KBpReLiPTests
{
    [Fact]
    public void CallBeforeSetAppserverIsComException()
    {
        var bridge = new KBpReLiP();
        object dataOut;
        Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out dataOut));
    }
}
