using System;
using System.Collections;
using System.Windows.Forms;

namespace PrideNex.Example
{
    /// <summary>
    /// Does the HIS's part: builds obsarixInfo's arguments from the command line, shows the dialog
    /// and prints its DialogResult.
    /// Example PATIENT_ID CLINIC_NO VISIT_ID PATIENT_TYPE DEPTCODE [DEPTS [DOCTORS [DRUGS]]]
    /// where each list is "code:name,code:name".
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.WriteLine("Example PATIENT_ID CLINIC_NO VISIT_ID PATIENT_TYPE DEPTCODE [DEPTS [DOCTORS [DRUGS]]]  (lists: code:name,code:name)");
                return 2;
            }
            ArrayList deptCodes, deptNames, doctorCodes, doctorNames, drugCodes, drugNames;
            Split(args.Length > 5 ? args[5] : "", out deptCodes, out deptNames);
            Split(args.Length > 6 ? args[6] : "", out doctorCodes, out doctorNames);
            Split(args.Length > 7 ? args[7] : "", out drugCodes, out drugNames);
            obsarixInfo dialog = new obsarixInfo(args[0], args[1], args[2], args[3], "HIS", args[4],
                deptCodes, doctorCodes, drugCodes, deptNames, doctorNames, drugNames);
            try
            {
                dialog.ShowDialog();
            }
            catch (ObjectDisposedException)
            {
                // Under Mono ShowDialog throws when the dialog disposes itself as it concludes.
            }
            Console.WriteLine(dialog.DialogResult);
            return 0;
        }

        static void Split(string list, out ArrayList codes, out ArrayList names)
        {
            codes = new ArrayList();
            names = new ArrayList();
            foreach (string item in list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = item.Split(new[] { ':' }, 2);
                codes.Add(pair[0]);
                names.Add(pair.Length > 1 ? pair[1] : pair[0]);
            }
        }
    }
}
