/*
 * Plain data holder describing one activity: display fields (category, title, icon, tooltip), the
 * command to run with its parameter, and an integer priority. It holds no logic and validates
 * nothing.
 */
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace Intel.NORLAVEX.Framework
{
    public class Activity : IActivity
    {
        public string Category
        {
            get;
            set;
        }
        public string Title
        {
            get;
            set;
        }
        public BitmapImage Icon
        {
            get;
            set;
        }

        public string Tooltip
        {
            get;
            set;
        }

        public ICommand Command
        {
            get;
            set;
        }

        public object CommandParameter
        {
            get;
            set;
        }
        public int Priority
        {
            get;
            set;
        }
    }
}
