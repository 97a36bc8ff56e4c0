namespace Intel.NORLAVEX.PowerBoss.Common
{
    /// <summary>
    ///     Represents the ACPI object enum
    /// </summary>
    public enum ACPIObject
    {
        /// <summary>
        ///     The atrg
        /// </summary>
        ARTG,

        /// <summary>
        ///     The avol
        /// </summary>
        AVOL,

        /// <summary>
        ///     The acur
        /// </summary>
        ACUR,

        /// <summary>
        ///     The ap
        /// </summary>
        AP01,

        /// <summary>
        /// Not an ACPI object in its own right; it stands for every entry above, so code that loops
        /// over the values must skip it.
        /// </summary>
        ALL
    }

    /// <summary>
    ///     Represents the AC/VS mode enum
    /// </summary>
    public enum AC_vs_DC_Modes
    {
        /// <summary>
        ///     The watts ac
        /// </summary>
        Watts,

        /// <summary>
        ///     The volts amperes
        /// </summary>
        VoltsAmpere,

        /// <summary>
        ///     The watts dc
        /// </summary>
        DC
    }

    /// <summary>
    ///     Represents the Battery Type enum
    /// </summary>
    public enum BattType
    {
        /// <summary>
        ///     The batt ac batt
        /// </summary>
        ACBatt,

        /// <summary>
        ///     The batt only batt
        /// </summary>
        BattOnly,

        /// <summary>
        ///     The AC only
        /// </summary>
        ACOnly,

        /// <summary>
        ///     The fail safe
        /// </summary>
        FailSafe,

        /// <summary>
        ///     Represents batt None
        /// </summary>
        NONE
    }

    /// <summary>
    ///     Represents the Charger Types enum
    /// </summary>
    public enum ChargerTypes
    {
        /// <summary>
        ///     The nvdc
        /// </summary>
        NVDC,

        /// <summary>
        ///     The hpb
        /// </summary>
        HPB
    }

    /// <summary>
    ///     Represents the Curve Types enum
    /// </summary>
    public enum Curves
    {
        /// <summary>
        ///     The NominalAC
        /// </summary>
        NominalAC,

        /// <summary>
        ///     The SmallestAC
        /// </summary>
        SmallestAC,

        /// <summary>
        ///     The Battery Only
        /// </summary>
        BatteryOnly,

        /// <summary>
        ///     The None
        /// </summary>
        NONE
    }

    /// <summary>
    ///     Represents the FG Types enum
    /// </summary>
    public enum FGTypes
    {
        /// <summary>
        ///     The nodbpt
        /// </summary>
        NODBPT,

        /// <summary>
        ///     The dbptver1
        /// </summary>
        DBPTVER1,

        /// <summary>
        ///     The dbptver2
        /// </summary>
        DBPTVER2
    }

    /// <summary>
    ///     PowerBoss VERSION enum
    /// </summary>
    public enum PowerBossVersion
    {
        /// <summary>
        ///     The VER01
        /// </summary>
        VER01,

        /// <summary>
        ///     The VER02
        /// </summary>
        VER02
    }

    /// <summary>
    ///     PLType enum
    /// </summary>
    public enum PLType
    {
        /// <summary>
        ///     The L1
        /// </summary>
        L1,

        /// <summary>
        ///     The L2
        /// </summary>
        L2,

        /// <summary>
        ///     The L3
        /// </summary>
        L3,

        /// <summary>
        ///     The L4
        /// </summary>
        L4
    }
}
