// Stand-in for the PLC runtime's IEC 61131-3 library (System.Iec61131Lib) and its Eclr types, which
// can't be had here: the attributes and the standard blocks TP, TON and CTUD with only the members
// that FillingSequence uses. Timers run on the machine's millisecond clock.

namespace System.Iec61131Lib
{
  public class PROGRAM : Attribute
  {
  }

  public class FUNCTION_BLOCK : Attribute
  {
  }

  public class OPC : Attribute
  {
  }

  // Pulse: a rising edge on IN sets Q for PT ms; an edge while Q is set does not restart it.
  public struct TP
  {
    public bool IN;
    public uint PT;
    public bool Q;
    private bool lastIN;
    private long start;
    public void __Init()
    {
      this = default;
    }
    public void __Process()
    {
      long now = Environment.TickCount64;
      if (IN && !lastIN && !Q)
      {
        Q = true;
        start = now;
      }
      if (Q && now - start >= PT)
      {
        Q = false;
      }
      lastIN = IN;
    }
  }

  // On-delay: Q once IN has been true for PT ms without a break.
  public struct TON
  {
    public bool IN;
    public uint PT;
    public bool Q;
    private bool running;
    private long start;
    public void __Init()
    {
      this = default;
    }
    public void __Process()
    {
      if (!IN)
      {
        running = false;
        Q = false;
        return;
      }
      long now = Environment.TickCount64;
      if (!running)
      {
        running = true;
        start = now;
      }
      Q = now - start >= PT;
    }
  }

  // Up-down counter, its load and count-down side: LOAD sets the count to PV, otherwise a rising
  // edge on CD counts down.
  public struct CTUD
  {
    public bool LOAD;
    public bool CD;
    public short PV;
    public bool QU;
    public bool QD;
    private short count;
    private bool lastCD;
    public void __Init()
    {
      this = default;
    }
    public void __Process()
    {
      if (LOAD)
      {
        count = PV;
      }
      else if (CD && !lastCD)
      {
        count--;
      }
      lastCD = CD;
      QU = count >= PV;
      QD = count <= 0;
    }
  }
}

namespace Eclr
{
  public struct ScanState
  {
  }
}
