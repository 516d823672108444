/*
 * Drives FillingSequence one scan at a time with __Process, setting ResGlobalVars inputs before a
 * scan and checking the step flags, FYLL_STEG_NR and iVentingMode after it. Timers run on the real
 * clock, so some tests sleep between scans to let a preset pass. The constructor clears all shared
 * state first, so no test depends on another's leftovers.
 */
using System;
using System.Threading;
using ProConOS_eCLR;
using Xunit;

// ResGlobalVars is static: these tests stay in one class so that they don't run in parallel.
public unsafe class FillingSequenceTests
{
  /// <summary>
  /// Suffixes joined to FYLL_STEG_ by SetStep and Step; RESET is left out so the reset test can set
  /// it separately.
  /// </summary>
  private static readonly string[] Steps = { "STARTAD", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
  private readonly FillingSequence program = new FillingSequence();

  /// <summary>
  /// xUnit builds a new instance per test, so this resets the statics each time before __Init.
  /// </summary>
  public FillingSequenceTests()
  {
    foreach (var f in typeof(ResGlobalVars).GetFields())
    {
      if (!f.FieldType.IsPointer)
      {
        // For bool and short fields this yields false and 0; the __R pointer is skipped and its
        // target zeroed below instead.
        f.SetValue(null, Activator.CreateInstance(f.FieldType));
      }
    }
    *ResGlobalVars.__R = default;
    program.__Init();
  }

  private static void SetStep(string name, bool value)
  {
    // A suffix with no matching field makes GetField return null and the call throw.
    typeof(ResGlobalVars).GetField("FYLL_STEG_" + name).SetValue(null, value);
  }

  private static bool Step(string name)
  {
    return (bool)typeof(ResGlobalVars).GetField("FYLL_STEG_" + name).GetValue(null);
  }

  [Fact]
  public void StartAutoStartsOneFillCycleUnlessSummalarm()
  {
    // The first scan shows SUMMALARM blocks the start even with START_AUTO and IB_1 set; the
    // second starts the cycle straight into step 2, skipping step 1.
    ResGlobalVars.START_AUTO = true;
    ResGlobalVars.IB_1 = true;
    ResGlobalVars.SUMMALARM = true;
    program.__Process();
    Assert.False(ResGlobalVars.FYLL_STEG_STARTAD);
    Assert.Equal(0, ResGlobalVars.FYLL_STEG_NR);

    ResGlobalVars.SUMMALARM = false;
    program.__Process();
    Assert.True(ResGlobalVars.FYLL_STEG_STARTAD);
    Assert.True(ResGlobalVars.FYLL_STEG_2);
    Assert.False(ResGlobalVars.FYLL_STEG_1);
    Assert.Equal(2, ResGlobalVars.FYLL_STEG_NR);

    // Clearing step 2 by hand and scanning again shows the start is not taken anew while the
    // inputs stay true.
    ResGlobalVars.FYLL_STEG_2 = false;
    program.__Process();
    Assert.False(ResGlobalVars.FYLL_STEG_2);
  }

  [Fact]
  public void ResetClearsEveryStepAndTheStepNumber()
  {
    foreach (var name in Steps)
    {
      SetStep(name, true);
    }
    ResGlobalVars.FYLL_STEG_NR = 7;
    ResGlobalVars.FYLL_STEG_RESET = true;
    program.__Process();
    foreach (var name in Steps)
    {
      Assert.False(Step(name), name);
    }
    Assert.Equal(0, ResGlobalVars.FYLL_STEG_NR);
  }

  [Fact]
  public void Step5NeedsAllBottlesAndNoSummalarmUnlessDemoMode()
  {
    ResGlobalVars.bOKtoFill = true;
    ResGlobalVars.START_AUTO = true;
    ResGlobalVars.UTM_STEG_TILL = true;
    // Five bottles are not enough; the six together still need SUMMALARM off or DemoMode on.
    ResGlobalVars.BOTTLE1_FULL = ResGlobalVars.BOTTLE2_FULL = ResGlobalVars.BOTTLE3_FULL = true;
    ResGlobalVars.BOTTLE4_FULL = ResGlobalVars.BOTTLE5_FULL = true;
    program.__Process();
    Assert.False(ResGlobalVars.FYLL_STEG_5);

    ResGlobalVars.BOTTLE6_FULL = true;
    ResGlobalVars.SUMMALARM = true;
    program.__Process();
    Assert.False(ResGlobalVars.FYLL_STEG_5);

    ResGlobalVars.DemoMode = true;
    program.__Process();
    Assert.True(ResGlobalVars.FYLL_STEG_5);
    Assert.Equal(5, ResGlobalVars.FYLL_STEG_NR);
  }

  [Fact]
  public void Step7AfterRetainedDelayThenStep8ReturnsToIdle()
  {
    // The 100 ms retained delay: step 7 is not yet set on the first scan but is after 150 ms, and
    // entering it clears steps 2, 5 and 6.
    ResGlobalVars.__R->TIMER_A_OFO = 100;
    ResGlobalVars.FYLL_STEG_STARTAD = true;
    ResGlobalVars.FYLL_STEG_2 = ResGlobalVars.FYLL_STEG_5 = ResGlobalVars.FYLL_STEG_6 = true;
    ResGlobalVars.bCycleIsDone = true;
    program.__Process();
    Assert.False(ResGlobalVars.FYLL_STEG_7);

    Thread.Sleep(150);
    program.__Process();
    Assert.True(ResGlobalVars.FYLL_STEG_7);
    Assert.False(ResGlobalVars.FYLL_STEG_2 | ResGlobalVars.FYLL_STEG_5 | ResGlobalVars.FYLL_STEG_6);
    Assert.Equal(7, ResGlobalVars.FYLL_STEG_NR);

    ResGlobalVars.IF_1 = true;
    program.__Process();
    Assert.False(ResGlobalVars.FYLL_STEG_7 | ResGlobalVars.FYLL_STEG_8 | ResGlobalVars.FYLL_STEG_STARTAD);
    Assert.Equal(0, ResGlobalVars.FYLL_STEG_NR);
  }

  [Fact]
  public void StartupVentingModeLastsUntilTheCounterRunsDown()
  {
    ResGlobalVars.iIterationsForStartupSequence = 2;
    ResGlobalVars.iStartupVentingMode = 7;
    program.__Process();
    Assert.Equal(85, ResGlobalVars.iVentingMode);

    // Written over OPC at run time.
    program.iDefaultVentingMode = 42;
    Thread.Sleep(60);
    ResGlobalVars.START_AUTO = true;
    program.__Process();
    Assert.Equal(7, ResGlobalVars.iVentingMode);

    // Two fill starts, each counted once, with a reset between them.
    Thread.Sleep(60);
    // IB_1 held over two scans counts as one start; dropping it with a reset gives the second
    // start its rising edge, after which the default mode written above takes over.
    ResGlobalVars.IB_1 = true;
    program.__Process();
    program.__Process();
    Assert.Equal(7, ResGlobalVars.iVentingMode);
    ResGlobalVars.IB_1 = false;
    ResGlobalVars.FYLL_STEG_RESET = true;
    program.__Process();
    ResGlobalVars.IB_1 = true;
    ResGlobalVars.FYLL_STEG_RESET = false;
    program.__Process();
    program.__Process();
    Assert.Equal(42, ResGlobalVars.iVentingMode);
  }
}
