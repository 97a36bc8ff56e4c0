/*
 * Holds editable values in groups: four numbered battery-only terms of condition, comparator,
 * argument and operator, power-limit and Psys power-limit columns, PL3 time window and duty cycle,
 * seven output arguments with fixed ">=" and "AND" texts, and six actions with six values. Each
 * member is a plain get/set over a field or an auto-property. None derives from another, validates
 * input or raises the ViewModelBase events, so other code fills and reads it as a passive
 * container. A value stays as given until it is overwritten.
 */
using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.ViewModel;

namespace Intel.NORLAVEX.PowerBoss.Model
{
    public class GenerateConditionModel : ViewModelBase
    {
        /// <summary>
        /// These are the case identifiers: the battery-only id is an int starting at 0, while the
        /// battery-AC id is a string that stays null until it is set.
        /// </summary>
        private int batteryOnlyCaseId = 0;
        private string _batteryACCaseId;

        /// <summary>
        /// The first battery-only term is made of a condition, a comparator, an argument and an
        /// operator; unlike the action and value strings below, these string fields start as null.
        /// </summary>
        private string batteryOnlyCondition1;
        private string batteryOnlyCompartor1;
        private int batteryOnlyArgument1;
        private string batteryOnlyOperator1;

        /// <summary>
        /// The second term's condition is an int rather than a string as in terms 1, 3 and 4, so
        /// code filling this set must supply a number.
        /// </summary>
        private int batteryOnlyCondition2;
        private string batteryOnlyCompartor2;
        private int batteryOnlyArgument2;
        private string batteryOnlyOperator2;

        private string batteryOnlyCondition3;
        private string batteryOnlyCompartor3;
        private int batteryOnlyArgument3;
        private string _batteryOnlyOperator3;

        /// <summary>
        /// The fourth term has no operator field; instead it carries a string named as a fifth
        /// argument.
        /// </summary>
        private string _batteryOnlyCondition4;
        private string _batteryOnlyCompartor4;
        private int _batteryOnlyArgument4;
        private string _batteryOnlyArgument5;

        /// <summary>
        /// The power-limit column values all start at 0.0 and accept any double, including
        /// negatives and NaN, because no setter checks a range.
        /// </summary>
        private double _pLCol1;
        private double _pLCol2;
        private double _pLCol3;
        private double _pLCol4;

        private double _psysPLCol1;
        private double _psysPLCol2;
        private double _psysPLCol3;

        /// <summary>
        /// The PL3 values start at 64 and 9 rather than 0, so a model that is never edited still
        /// reports these non-zero defaults.
        /// </summary>
        private double _pL3TimeWindow = 64;
        private double _pL3DutyCycle = 9;

        /// <summary>
        /// These are the backing fields for the seven OutArgumentCond properties, in matching
        /// order.
        /// </summary>
        private int _arg1;
        private int _arg2;
        private int _arg3;
        private int _arg4;
        private int _arg5;
        private int _arg6;
        private int _arg7;

        /// <summary>
        /// Value5 and Value6 are doubles, while Value1 to Value4 are strings.
        /// </summary>
        private double _value5;
        private double _value6;

        /// <summary>
        /// The action and string value fields start as the empty string, so reading them before
        /// assignment gives "" rather than null.
        /// </summary>
        private string _action1 = "";
        private string _action2 = "";
        private string _action3 = "";
        private string _action4 = "";
        private string _action5 = "";
        private string _action6 = "";

       private string _value1 = "";
        private string _value2 = "";
        private string _value3 = "";
        private string _value4 = "";

        /// <summary>
        /// Like every plain property here, the setter stores the value with no validation and
        /// raises no change notification, even though the base class is an ObservableObject.
        /// </summary>
        public int BatteryOnlyCaseId
        {
            get { return batteryOnlyCaseId; }
            set { batteryOnlyCaseId = value; }
        }
        public string BatteryACCaseId
        {
            get { return _batteryACCaseId; }
            set { _batteryACCaseId = value; }
        }

        public string BatteryOnlyCondition1
        {
            get { return batteryOnlyCondition1; }
            set { batteryOnlyCondition1 = value; }
        }

        public string BatteryOnlyCompartor1
        {
            get { return batteryOnlyCompartor1; }
            set { batteryOnlyCompartor1 = value; }

        }
        public int BatteryOnlyArgument1
        {
            get { return batteryOnlyArgument1; }
            set { batteryOnlyArgument1 = value; }
        }


        public string BatteryOnlyOperator1
        {
            get { return batteryOnlyOperator1; }
            set { batteryOnlyOperator1 = value; }
        }


        /// <summary>
        /// Being an int, this reads 0 until set, whereas the other condition properties read null.
        /// </summary>
        public int BatteryOnlyCondition2
        {
            get { return batteryOnlyCondition2; }
            set { batteryOnlyCondition2 = value; }
        }


        public string BatteryOnlyCompartor2
        {
            get { return batteryOnlyCompartor2; }
            set { batteryOnlyCompartor2 = value; }
        }

        public int BatteryOnlyArgument2
        {
            get { return batteryOnlyArgument2; }
            set { batteryOnlyArgument2 = value; }
        }


        public string BatteryOnlyOperator2
        {
            get { return batteryOnlyOperator2; }
            set { batteryOnlyOperator2 = value; }
        }

        public string BatteryOnlyCondition3
        {
            get { return batteryOnlyCondition3; }
            set { batteryOnlyCondition3 = value; }
        }
        public string BatteryOnlyCompartor3
        {
            get { return batteryOnlyCompartor3; }
            set { batteryOnlyCompartor3 = value; }
        }
        public int BatteryOnlyArgument3
        {
            get { return batteryOnlyArgument3; }
            set { batteryOnlyArgument3 = value; }
        }
        public string BatteryOnlyOperator3
        {
            get { return _batteryOnlyOperator3; }
            set { _batteryOnlyOperator3 = value; }
        }

        public string BatteryOnlyCondition4
        {
            get { return _batteryOnlyCondition4; }
            set { _batteryOnlyCondition4 = value; }

        }
        public string BatteryOnlyCompartor4
        {
            get { return _batteryOnlyCompartor4; }
            set { _batteryOnlyCompartor4 = value; }

        }
        public int BatteryOnlyArgument4
        {
            get { return _batteryOnlyArgument4; }
            set { _batteryOnlyArgument4 = value; }
        }
        /// <summary>
        /// This is a string, unlike Arguments 1 to 4, which are ints.
        /// </summary>
        public string BatteryOnlyArgument5
        {
            get { return _batteryOnlyArgument5; }
            set { _batteryOnlyArgument5 = value; }

        }


        public double PLCol1
        {
            get
            {
                return _pLCol1;
            }

            set
            {
                // double.Equals treats NaN as equal to NaN, unlike ==, so assigning NaN over NaN
                // skips the write; any different value, for example 2.5 over 0.0, is stored.
                if (!_pLCol1.Equals(value))
                {
                    _pLCol1 = value;

                }

            }
        }
        public double PLCol2
        {
            get
            {
                return _pLCol2;
            }

            set
            {
                if (!_pLCol2.Equals(value))
                {
                    _pLCol2 = value;

                }

            }
        }
        /// <summary>
        /// PLCol3 and PLCol4 assign unconditionally, without the equality check used by PLCol1 and
        /// PLCol2; the stored result is the same either way.
        /// </summary>
        public double PLCol3
        {
            get
            {
                return _pLCol3;
            }

            set
            {
                _pLCol3 = value;
            }
        }
        public double PLCol4
        {
            get
            {
                return _pLCol4;

            }

            set
            {
                _pLCol4 = value;

            }
        }
        /// <summary>
        /// There are three Psys power-limit columns, one fewer than the PL columns.
        /// </summary>
        public double PsysPLCol1
        {
            get
            {
                return _psysPLCol1;
            }

            set
            {
                _psysPLCol1 = value;
            }
        }
        public double PsysPLCol2
        {
            get
            {
                return _psysPLCol2;
            }

            set
            {
                _psysPLCol2 = value;

            }
        }
        public double PsysPLCol3
        {
            get
            {
                return _psysPLCol3;
            }

            set
            {
                _psysPLCol3 = value;
            }
        }
        
        public double PL3TimeWindow
        {
            get
            {
                return _pL3TimeWindow;
            }

            set
            {
                _pL3TimeWindow = value;

            }

        }
        public double PL3DutyCycle
        {
            get
            {
                return _pL3DutyCycle;
            }

            set
            {
                _pL3DutyCycle = value;

            }

        }

        /// <summary>
        /// These auto-properties start at their defaults: CurveType holds default(Curves), the two
        /// points read 0.0, and ID reads 0 until set.
        /// </summary>
        public Curves CurveType { get; set; }

        public double PMaxPoint { get; set; }
        public double PBSSPoint { get; set; }
        public int ID { get; set; }

        /// <summary>
        /// This is read-only: it has no setter, and every read returns "&gt;=" whatever the other
        /// fields hold.
        /// </summary>
        public string OutComparator
        {
            get
            {
                return ">=";
            }

        }
        /// <summary>
        /// This is read-only in the same way and always returns "AND".
        /// </summary>
        public string OutOperator
        {
            get
            {
                return "AND";
            }

        }

        /// <summary>
        /// Output arguments 1 to 7 map one-to-one onto _arg1 to _arg7 and default to 0.
        /// </summary>
        public int OutArgumentCond1
        {
            get { return _arg1; }
            set
            {
                _arg1 = value;
            }
        }


        public int OutArgumentCond2
        {
            get { return _arg2; }
            set
            {
                _arg2 = value;
            }
        }


        public int OutArgumentCond3
        {
            get { return _arg3; }
            set
            {
                _arg3 = value;
            }
        }
        public int OutArgumentCond4
        {
            get { return _arg4; }
            set
            {
                _arg4 = value;
            }
        }

        public int OutArgumentCond5
        {
            get { return _arg5; }
            set
            {
                _arg5 = value;
            }
        }

        public int OutArgumentCond6
        {
            get { return _arg6; }
            set
            {
                _arg6 = value;
            }
        }
        public int OutArgumentCond7
        {
            get { return _arg7; }
            set
            {
                _arg7 = value;
            }
        }

        /// <summary>
        /// Action1 to Action6 can be set to null; only the initialiser guarantees "" for values
        /// never assigned.
        /// </summary>
        public string Action1
        {
            get { return _action1; }
            set { _action1 = value; }
        }


        public string Action2
        {
            get { return _action2; }
            set { _action2 = value; }
        }

        public string Action3
        {
            get { return _action3; }
            set { _action3 = value; }
        }

        public string Action4
        {
            get { return _action4; }
            set { _action4 = value; }
        }
   

        public string Action5
        {
            get { return _action5; }
            set { _action5 = value; }
        }

        public string Action6
        {
            get { return _action6; }
            set { _action6 = value; }
        }

    

        public string Value1
        {
            get { return _value1; }
            set { _value1 = value; }
        }

        public string Value2
        {
            get { return _value2; }
            set { _value2 = value; }
        }

        public string Value3
        {
            get { return _value3; }
            set { _value3 = value; }
        }

        public string Value4
        {
            get { return _value4; }
            set { _value4 = value; }
        }

        /// <summary>
        /// These numeric values default to 0.0 until set.
        /// </summary>
        public double Value5
        {
            get { return _value5; }
            set { _value5 = value; }
        }

        public double Value6
        {
            get { return _value6; }
            set { _value6 = value; }
        }

    }
}
