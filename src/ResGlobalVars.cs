/*
 * Holds the resource's globals as static fields, so all code in the process reads and writes one
 * copy of each: the FYLL_STEG_* step flags with FYLL_STEG_NR as the active step's number, the
 * start, alarm, demo and bottle flags, and the short venting settings. The retained values live
 * apart, in a RetainedVars struct in native memory reached through the pointer __R.
 */
using System.Runtime.InteropServices;

namespace ProConOS_eCLR
{
  // The resource's global variables, shared by its programs, the I/O and the OPC server.
  public static unsafe class ResGlobalVars
  {
    public static bool FYLL_STEG_RESET;
    public static bool FYLL_STEG_STARTAD;
    public static bool FYLL_STEG_1;
    public static bool FYLL_STEG_2;
    public static bool FYLL_STEG_3;
    public static bool FYLL_STEG_4;
    public static bool FYLL_STEG_5;
    public static bool FYLL_STEG_6;
    public static bool FYLL_STEG_7;
    public static bool FYLL_STEG_8;
    public static bool FYLL_STEG_9;
    public static bool FYLL_STEG_10;
    public static bool START_AUTO;
    public static bool SUMMALARM;
    public static bool IB_1;
    public static bool IF_1;
    public static bool UTM_STEG_STARTAD;
    public static bool UTM_STEG_TILL;
    public static bool DemoMode;
    public static bool bOKtoFill;
    public static bool bCycleIsDone;
    public static bool BOTTLE1_FULL;
    public static bool BOTTLE2_FULL;
    public static bool BOTTLE3_FULL;
    public static bool BOTTLE4_FULL;
    public static bool BOTTLE5_FULL;
    public static bool BOTTLE6_FULL;
    /// <summary>
    /// Set to the number of the step just entered (2, 5 and 7 in the tests) and to 0 on reset or
    /// return to idle.
    /// </summary>
    public static short FYLL_STEG_NR;
    public static short iIterationsForStartupSequence;
    public static short iVentingMode;
    public static short iStartupVentingMode;
    // The retained variables; TIME is held in milliseconds.
    public struct RetainedVars
    {
      public uint TIMER_A_OFO;
      public uint FYLL_STEG_8_TIME;
    }
    /// <summary>
    /// AllocZeroed starts both retained times at 0 ms; since the block is outside the managed heap,
    /// the pointer stays valid without pinning.
    /// </summary>
    public static RetainedVars* __R = (RetainedVars*)NativeMemory.AllocZeroed((nuint)sizeof(RetainedVars));
  }
}
