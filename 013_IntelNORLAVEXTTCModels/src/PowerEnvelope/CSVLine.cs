/*
 * A plain data holder with one public double field per named quantity, such as the power rails,
 * skin points and SoC readings. It has no methods, so every field is 0.0 until a caller assigns
 * it.
 */
namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    public class CSVLine
    {
        public double Power;
        public double BackSkinPoints;
        public double FrontSkinPoints;
        public double SoCTime;
        public double SoCTemperature;
        public double Backlight;
        public double Battery;
        public double MainCam;
        public double Charger;
        public double CWS;
        public double FaceCam;
        public double DisplayDr;
        public double MEM;
        public double modemPADCDC;
        public double modemBBPMU;
        public double modemBB;
        public double modemPA;
        public double modemRF;
        public double PCB;
        public double PMIC;
        public double TNGCPU;
        public double TNGGPU;
        public double TNGuniform;
        /// <summary>
        /// Stored on its own; nothing here sums the other fields into it.
        /// </summary>
        public double TotalPower;

    }
    
}
