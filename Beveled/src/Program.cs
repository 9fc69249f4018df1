using System;
using System.IO;
using System.Windows.Forms;

namespace Beveled
{
    /// <summary>
    /// Loads the part from the file named by the first argument, else from input.txt in the
    /// working directory, and shows it in a BeveledWindow.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : "input.txt";
            if (!File.Exists(path))
            {
                Tell(LTF.InputTxtNotFound);
                return;
            }

            BevelPart part;
            try
            {
                part = BevelPartLoader.LoadFromText(File.ReadAllText(path)).Normalize();
            }
            catch (Exception e)
            {
                Tell(e.Message);
                return;
            }

            using (BeveledWindow window = new BeveledWindow(part))
                window.Run(30.0);
        }

        private static void Tell(string message)
        {
            Console.Error.WriteLine(message);
            MessageBox.Show(message, "Beveled");
        }
    }
}
