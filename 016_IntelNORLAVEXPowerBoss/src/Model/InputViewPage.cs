/*
 * Defines two plain data holders for a math-function form. MathFunctionAssignment stores the
 * numeric and text inputs of an assignment in backing fields behind get/set properties; three
 * setters (C_PSOC, M_Bat01, M_ROP) change the value on the way in, and the others store it as
 * given. OutPutMathConditionalActionModel stores string results and a GenerateConditionModel,
 * which exists from construction. No setter in either class calls NotifyPropertyChanged.
 */
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.PTherm;
using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.ViewModel;
using System;
using System.Windows.Media.Animation;

namespace Intel.NORLAVEX.PowerBoss.Model
{
    /// <summary>
    /// Inputs of one math-function assignment. Reading a property returns exactly what its backing
    /// field holds, so for the scaled or rounded properties the value read back can differ from the
    /// value written.
    /// </summary>
    public class MathFunctionAssignment : ViewModelBase
    {
        /// <summary>
        /// Returns _variables, which starts as an empty string rather than null.
        /// </summary>
        public string MathVaribles
        {
            get
            {
                return _variables;
            }
            set
            {
                _variables = value;
            }
        }
        /// <summary>
        /// Has no initializer, so it starts as default(AC_vs_DC_Modes), the enum's zero value.
        /// </summary>
        public AC_vs_DC_Modes Mode { get; set; }


        private string _variables = string.Empty;
        private int _selectedACPower;
        /// <summary>
        /// Starts as the text "0", so ACPower reads as zero before any assignment;
        /// AC_PK_Percentage02 and MathVaribles start empty instead.
        /// </summary>
        private string _acPower = "0";
        /// <summary>
        /// The first percentage is a double and the second a string, so the two are kept and
        /// converted separately.
        /// </summary>
        private double _ac_pK_percentage01;
        private string _ac_pK_percentage02 = string.Empty;
        private double _m_Pac01;
        private double _m_Pac02;
        private int _selected_dc_sus_power;
        private int _selected_dc_max_power;
        private double _m_PSOC;
        private double _c_PSOC;
        private int _selected_min;
        private double _m_Bat01;
        private double _m_Bat02;
        private double _m_ROP;
        private double _rop_power;
        private double _m_pl;
        private double _c_pl;
        private double _pl_max;
        private double _pl_min;


        /// <summary>
        /// Selection indexes and counts in this class are ints defaulting to 0, with no range check
        /// in the setter.
        /// </summary>
        public int SelectedACPower
        {
            get
            {
                return _selectedACPower;
            }
            set
            {
                _selectedACPower = value;
            }
        }
        public string ACPower
        {
            get
            {
                return _acPower;
            }
            set
            {
                _acPower = value;
            }
        }
        public double AC_PK_Percentage01
        {
            get
            {
                return _ac_pK_percentage01;
            }
            set
            {
                _ac_pK_percentage01 = value;
            }
        }
        public string AC_PK_Percentage02
        {
            get
            {
                return _ac_pK_percentage02;
            }
            set
            {
                _ac_pK_percentage02 = value;
            }
        }
        public double M_Pac01
        {
            get
            {
                return _m_Pac01;
            }
            set
            {
                _m_Pac01 = value;
            }
        }
        public double M_Pac02
        {
            get
            {
                return _m_Pac02;
            }
            set
            {
                _m_Pac02 = value;
            }
        }
        public int SelectedDCSusPower
        {
            get
            {
                return _selected_dc_sus_power;
            }
            set
            {
                _selected_dc_sus_power = value;
            }
        }
        public int SelectedDCMaxPower
        {
            get
            {
                return _selected_dc_max_power;
            }
            set
            {
                _selected_dc_max_power = value;
            }
        }
        public double M_PSOC
        {
            get
            {
                return _m_PSOC;
            }
            set
            {
                _m_PSOC = value;
            }
        }
        /// <summary>
        /// Stored in scaled form; see the setter for how the read value relates to the written one.
        /// </summary>
        public double C_PSOC
        {
            get
            {
                return _c_PSOC;
            }
            set
            {
                // Multiplies by 100 before storing, and the getter does not divide back. Setting
                // 0.25 reads back as 25, and copying the read value back in gives 2500.
                _c_PSOC = value * 100;
            }
        }
        public int SelectedMin
        {
            get
            {
                return _selected_min;
            }
            set
            {
                _selected_min = value;
            }
        }
        /// <summary>
        /// Stored in scaled form, like C_PSOC.
        /// </summary>
        public double M_Bat01
        {
            get
            {
                return _m_Bat01;
            }
            set
            {
                // Multiplies by 100 on the way in: setting 0.4 reads back as 40, while M_Bat02
                // stores its value unchanged.
                _m_Bat01 = value * 100;
            }
        }
        public double M_Bat02
        {
            get
            {
                return _m_Bat02;
            }
            set
            {
                _m_Bat02 = value;
            }
        }
        /// <summary>
        /// Holds a whole number after every assignment, because the setter rounds.
        /// </summary>
        public double M_ROP
        {
            get
            {
                return _m_ROP;
            }
            set
            {
                // Math.Round with no mode rounds midpoints to the even neighbour: 2.5 is stored as
                // 2, 3.5 as 4, and 2.6 as 3.
                _m_ROP = Math.Round(value);
            }
        }
        public double RopPower
        {
            get
            {
                return _rop_power;
            }
            set
            {
                _rop_power = value;
            }
        }
        public double M_PL
        {
            get
            {
                return _m_pl;
            }
            set
            {
                _m_pl = value;
            }
        }
        public double C_PL
        {
            get
            {
                return _c_pl;
            }
            set
            {
                _c_pl = value;
            }
        }
        /// <summary>
        /// PL_Max and PL_Min are stored independently; nothing in this class checks that PL_Min is
        /// not greater than PL_Max.
        /// </summary>
        public double PL_Max
        {
            get
            {
                return _pl_max;
            }
            set
            {
                _pl_max = value;
            }
        }
        public double PL_Min
        {
            get
            {
                return _pl_min;
            }
            set
            {
                _pl_min = value;
            }
        }
    }

    /// <summary>
    /// String results of a conditional math action, together with the condition model they belong
    /// to. Besides deriving from ViewModelBase, the class implements IMathAssignement.
    /// </summary>
    public class OutPutMathConditionalActionModel : ViewModelBase,IMathAssignement
    {
        /// <summary>
        /// PLType01 through PLType04 are four independent string slots with no ordering or link
        /// between them.
        /// </summary>
        public string PLType01
        {
            get
            {
                return _plType01;
            }
            set
            {
                _plType01 = value;
            }
        }
        public string PLType02
        {
            get
            {
                return _plType02;
            }
            set
            {
                _plType02 = value;
            }
        }
        public string PLType03
        {
            get
            {
                return _plType03;
            }
            set
            {
                _plType03 = value;
            }
        }
        public string PLType04
        {
            get
            {
                return _plType04;
            }
            set
            {
                _plType04 = value;
            }
        }
        /// <summary>
        /// ARTG, AVOL, ACUR and AP01 are plain string slots that start empty and are stored as
        /// given.
        /// </summary>
        public string ARTG
        {
            get
            {
                return _artg;
            }
            set
            {
                _artg = value;
            }
        }
        public string AVOL
        {
            get
            {
                return _avol;
            }
            set
            {
                _avol = value;
            }
        }
        public string ACUR
        {
            get
            {
                return _acur;
            }
            set
            {
                _acur = value;
            }
        }
        public string AP01
        {
            get
            {
                return _ap01;
            }
            set
            {
                _ap01 = value;
            }
        }
        public string Battery
        {
            get
            {
                return _battery;
            }
            set
            {
                _battery = value;
            }
        }
        /// <summary>
        /// PMax_min and PBSS_min are stored as text, so any numeric parsing happens in whichever
        /// code reads them.
        /// </summary>
        public string PMax_min
        {
            get
            {
                return _pMax_min;
            }
            set
            {
                _pMax_min = value;
            }
        }
        public string PBSS_min
        {
            get
            {
                return _pBss_min;
            }
            set
            {
                _pBss_min = value;
            }
        }

        /// <summary>
        /// Every string field here starts as string.Empty, so the getters return an empty string,
        /// not null, until a caller assigns null.
        /// </summary>
        private string _plType01 = string.Empty;
        private string _plType02 = string.Empty;
        private string _plType03 = string.Empty;
        private string _plType04 = string.Empty;
        private string _artg = string.Empty;
        private string _pMax_min = string.Empty;
        private string _pBss_min = string.Empty;
        private string _avol = string.Empty;
        private string _acur = string.Empty;
        private string _ap01 = string.Empty;
        private string _battery = string.Empty;

        /// <summary>
        /// Created with the object, so ConditionModel is never null unless a caller assigns null.
        /// </summary>
        private GenerateConditionModel _model = new GenerateConditionModel();

        /// <summary>
        /// The setter swaps in a whole new instance; references to the previous model held
        /// elsewhere keep pointing at the old one.
        /// </summary>
        public GenerateConditionModel ConditionModel
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
            }
        }
    }
}
