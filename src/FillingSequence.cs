/*
 * Runs one scan of a filling step sequence whose step flags, step number and venting mode live in
 * ResGlobalVars. Each __Process call first clears every step on reset. It then uses a pulse and an
 * up/down counter to choose the venting mode for startup fills. After that it advances the step
 * flags rung by rung. Order matters, because later rungs read flags that earlier rungs wrote in
 * the same scan. __Init must run before the first __Process so that the timers, counter and
 * defaults are set.
 */
using System.Iec61131Lib;
using Eclr;

namespace ProConOS_eCLR
{
  [PROGRAM]
  public class FillingSequence
  {
    [FUNCTION_BLOCK]
    public TON STEG3_TON;
    [FUNCTION_BLOCK]
    public TON STEG4_TON;
    [FUNCTION_BLOCK]
    public TON STEG5_TON;
    [FUNCTION_BLOCK]
    public TON STEG6_TON;
    [FUNCTION_BLOCK]
    public TON STEG1_TON;
    [FUNCTION_BLOCK]
    public TON STEG2_TON;
    [FUNCTION_BLOCK]
    public TON TON_1;
    [FUNCTION_BLOCK]
    public TON TON_2;
    [FUNCTION_BLOCK]
    public TON STEG7_TON_2;
    [FUNCTION_BLOCK]
    public TON STEG8_TON_3;
    [FUNCTION_BLOCK]
    public TP TP_Trigger;
    [FUNCTION_BLOCK]
    public TP TP_Trigger_StartupSeq;
    [FUNCTION_BLOCK]
    public CTUD CTUD_StartupSeq;
    [FUNCTION_BLOCK]
    public TP TP_NonPersistant;
    [FUNCTION_BLOCK]
    public TP TP_NonPersistant2;
    [FUNCTION_BLOCK]
    public TP TP_NonPersistant3;
    /// <summary>
    /// Set true by __Init; while false, START_AUTO no longer reloads the startup counter.
    /// </summary>
    public bool DemoMode_StartSeq;
    [OPC]
    public short iDefaultVentingMode;
    public bool FYLLING__33;
    public bool FYLLING__37;
    public bool FYLLING__41;
    public bool FYLLING__83;
    public bool FYLLING__145;
    public ScanState ScanState;
    public bool __temp_1;
    public bool __temp_2;
    public bool __temp_3;
    public bool __temp_4;
    public bool __temp_5;
    public bool __temp_6;
    public bool __temp_7;
    public bool __temp_8;
    public bool __temp_9;
    public bool __temp_10;
    public bool __temp_11;
    public bool __temp_12;
    /// <summary>
    /// Initializes every timer, pulse and counter instance, then sets the startup gate and default
    /// venting mode.
    /// </summary>
    public void __Init()
    {
      STEG3_TON.__Init();
      STEG4_TON.__Init();
      STEG5_TON.__Init();
      STEG6_TON.__Init();
      STEG1_TON.__Init();
      STEG2_TON.__Init();
      TON_1.__Init();
      TON_2.__Init();
      STEG7_TON_2.__Init();
      STEG8_TON_3.__Init();
      TP_Trigger.__Init();
      TP_Trigger_StartupSeq.__Init();
      CTUD_StartupSeq.__Init();
      TP_NonPersistant.__Init();
      TP_NonPersistant2.__Init();
      TP_NonPersistant3.__Init();
      DemoMode_StartSeq = true;
      iDefaultVentingMode = 85;
    }
    unsafe public void __RInit() {}
    public void rctor() {}
    unsafe public void __Process()
    {
      // The reset also clears FYLL_STEG_STARTAD, so the start rung further down can begin a new
      // sequence in this same scan if its conditions hold.
      __temp_1 = ResGlobalVars.FYLL_STEG_RESET;
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_STARTAD = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_1 = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_2 = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_3 = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_4 = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_5 = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_6 = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_7 = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_8 = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_9 = false;
      }
      if (__temp_1)
      {
        ResGlobalVars.FYLL_STEG_10 = false;
      }
      FYLLING__33 = __temp_1;
      if (FYLLING__33)
      {
        ResGlobalVars.FYLL_STEG_NR = 0;
      }
      // A 50 ms pulse on START_AUTO, while DemoMode_StartSeq is true, loads the counter with PV.
      // Each fill start then counts down: FYLL_STEG_STARTAD rises with step 1 and, unlike step 1,
      // holds past the scan. So the startup venting mode lasts for PV starts.
      TP_Trigger_StartupSeq.IN = ResGlobalVars.START_AUTO & DemoMode_StartSeq;
      TP_Trigger_StartupSeq.PT = 50u;
      TP_Trigger_StartupSeq.__Process();
      CTUD_StartupSeq.LOAD = TP_Trigger_StartupSeq.Q;
      CTUD_StartupSeq.CD = ResGlobalVars.FYLL_STEG_STARTAD;
      CTUD_StartupSeq.PV = ResGlobalVars.iIterationsForStartupSequence;
      // With standard CTUD semantics, QU is CV >= PV and QD is CV <= 0. For example, with PV = 3 a
      // load sets CV to 3 and QU rises. Three fill starts then bring CV to 0 and QD rises.
      CTUD_StartupSeq.__Process();
      TP_NonPersistant.IN = CTUD_StartupSeq.QU;
      TP_NonPersistant2.IN = CTUD_StartupSeq.QD;
      TP_NonPersistant.PT = 50u;
      TP_NonPersistant.__Process();
      // If both pulses are high in one scan, for example when PV is 0 and QU and QD rise together,
      // the default assignment below runs later and wins.
      if (TP_NonPersistant.Q)
      {
        ResGlobalVars.iVentingMode = ResGlobalVars.iStartupVentingMode;
      }
      TP_NonPersistant2.PT = 50u;
      TP_NonPersistant2.__Process();
      if (TP_NonPersistant2.Q)
      {
        ResGlobalVars.iVentingMode = iDefaultVentingMode;
      }
      // The !FYLL_STEG_STARTAD term blocks a restart while a sequence is running, and
      // !UTM_STEG_STARTAD keeps this start apart from that sequence.
      __temp_2 = ResGlobalVars.START_AUTO & !ResGlobalVars.SUMMALARM & ResGlobalVars.IB_1 & !ResGlobalVars.UTM_STEG_STARTAD & !ResGlobalVars.FYLL_STEG_STARTAD;
      if (__temp_2)
      {
        ResGlobalVars.FYLL_STEG_STARTAD = true;
      }
      if (__temp_2)
      {
        ResGlobalVars.FYLL_STEG_1 = true;
      }
      FYLLING__37 = __temp_2;
      if (FYLLING__37)
      {
        ResGlobalVars.FYLL_STEG_NR = 1;
      }
      // Step 1 was possibly set just above, so without an alarm it hands over to step 2 within the
      // same scan.
      __temp_3 = ResGlobalVars.FYLL_STEG_1 & !ResGlobalVars.SUMMALARM;
      if (__temp_3)
      {
        ResGlobalVars.FYLL_STEG_2 = true;
      }
      if (__temp_3)
      {
        ResGlobalVars.FYLL_STEG_1 = false;
      }
      FYLLING__41 = __temp_3;
      if (FYLLING__41)
      {
        ResGlobalVars.FYLL_STEG_NR = 2;
      }
      // SUMMALARM is ignored in DemoMode; the same OR is repeated for steps 7 and 8.
      __temp_4 = !ResGlobalVars.SUMMALARM | ResGlobalVars.DemoMode;
      __temp_5 = ResGlobalVars.bOKtoFill & __temp_4;
      // Step 5 needs all six bottles full, UTM_STEG_TILL set and UTM not started, on top of
      // bOKtoFill.
      __temp_6 = ResGlobalVars.START_AUTO & ResGlobalVars.BOTTLE1_FULL & ResGlobalVars.BOTTLE2_FULL & ResGlobalVars.BOTTLE3_FULL & ResGlobalVars.BOTTLE4_FULL & ResGlobalVars.BOTTLE5_FULL & ResGlobalVars.BOTTLE6_FULL & ResGlobalVars.UTM_STEG_TILL & !ResGlobalVars.UTM_STEG_STARTAD;
      __temp_7 = __temp_5 & __temp_6;
      if (__temp_7)
      {
        ResGlobalVars.FYLL_STEG_5 = true;
      }
      FYLLING__83 = __temp_7;
      if (FYLLING__83)
      {
        ResGlobalVars.FYLL_STEG_NR = 5;
      }
      __temp_8 = !ResGlobalVars.SUMMALARM | ResGlobalVars.DemoMode;
      // Q rises only after IN has stayed true for TIMER_A_OFO, which is read from the __R area. A
      // drop of IN before then restarts the delay.
      STEG7_TON_2.IN = ResGlobalVars.bCycleIsDone & __temp_8 & !ResGlobalVars.UTM_STEG_STARTAD;
      STEG7_TON_2.PT = ResGlobalVars.__R->TIMER_A_OFO;
      STEG7_TON_2.__Process();
      __temp_9 = STEG7_TON_2.Q;
      // Entering step 7 clears steps 2, 5 and 6, so none of them overlaps step 7.
      if (__temp_9)
      {
        ResGlobalVars.FYLL_STEG_7 = true;
      }
      if (__temp_9)
      {
        ResGlobalVars.FYLL_STEG_6 = false;
      }
      if (__temp_9)
      {
        ResGlobalVars.FYLL_STEG_2 = false;
      }
      if (__temp_9)
      {
        ResGlobalVars.FYLL_STEG_5 = false;
      }
      if (STEG7_TON_2.Q)
      {
        ResGlobalVars.FYLL_STEG_NR = 7;
      }
      __temp_10 = !ResGlobalVars.SUMMALARM | ResGlobalVars.DemoMode;
      // Step 8 follows once step 7 and IF_1 have held for FYLL_STEG_8_TIME; a drop in IF_1
      // restarts the delay.
      STEG8_TON_3.IN = ResGlobalVars.FYLL_STEG_7 & __temp_10 & ResGlobalVars.IF_1;
      STEG8_TON_3.PT = ResGlobalVars.__R->FYLL_STEG_8_TIME;
      STEG8_TON_3.__Process();
      __temp_11 = STEG8_TON_3.Q;
      // LOGIK
      if (__temp_11)
      {
        ResGlobalVars.FYLL_STEG_8 = true;
      }
      if (__temp_11)
      {
        ResGlobalVars.FYLL_STEG_7 = false;
      }
      if (STEG8_TON_3.Q)
      {
        ResGlobalVars.FYLL_STEG_NR = 8;
      }
      // IDLÉ
      __temp_12 = ResGlobalVars.FYLL_STEG_8;
      // Step 8 is cleared in the same scan that set it, so FYLL_STEG_8 and step number 8 never
      // survive past the end of a scan. Clearing STARTAD lets the start rung begin a new sequence
      // on the next scan.
      if (__temp_12)
      {
        ResGlobalVars.FYLL_STEG_8 = false;
      }
      if (__temp_12)
      {
        ResGlobalVars.FYLL_STEG_STARTAD = false;
      }
      FYLLING__145 = __temp_12;
      if (FYLLING__145)
      {
        ResGlobalVars.FYLL_STEG_NR = 0;
      }
    }
  }
}
