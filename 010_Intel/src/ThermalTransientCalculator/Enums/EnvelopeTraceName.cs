/*
 * Eighteen envelope trace names, numbered 0 to 17 in declaration order, kept apart from the
 * NORLAVEX EnvelopeTraceType.
 */
namespace Intel.ThermalTransientCalculator.Enums
{
    public enum EnvelopeTraceName
    {
        Backlight,
        Battery,
        MainCam,
        Charger,
        CWS,
        FaceCam,
        DisplayDr,
        MEM,
        modemPADCDC,
        modemBBPMU,
        modemBB,
        modemPA,
        modemRF,
        PCB,
        PMC,
        TNGCPU,
        TNGGPU,
        TNGuniform
    }
}
