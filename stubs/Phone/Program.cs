// Stand-in for the Windows Phone device: a console that plays the phone for miNotes. It starts the app
// and reads one action of the phone's user a line (see README.md); after each it prints the screen.
using System;
using System.Globalization;
using System.Windows;
using Microsoft.Phone.Controls;
using WindowsPhone;

class Program
{
    static void Main()
    {
        var phone = new Phone();
        phone.Showing = Console.WriteLine;
        phone.Answer = () =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
            {
                if (line.Trim() == "ok" || line.Trim() == "cancel")
                    return line.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
                Console.WriteLine("ok or cancel?");
            }
            return MessageBoxResult.Cancel;
        };
        phone.Start(typeof(miNotes.App).Assembly);
        Console.Write(phone.Screen());

        for (string line; !phone.Closed && (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length + 1) : "";
            int number;
            Console.WriteLine("> " + line);
            try
            {
                switch (words.Length > 0 ? words[0] : "")
                {
                    case "tap":
                        if (words.Length == 3 && int.TryParse(words[2], out number) && phone.Page.FindName(words[1]) != null)
                            phone.TapItem(words[1], number);
                        else
                            phone.Tap(rest);
                        break;
                    case "hold": phone.Hold(words[1], int.Parse(words[2])); break;
                    case "type": phone.Type(words[1], words.Length > 2 ? words[2] : ""); break;
                    case "back": phone.Back(); break;
                    case "flick": phone.Flick(double.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "rotate": phone.Rotate(Enum.Parse<PageOrientation>(rest)); break;
                    case "tombstone": phone.Tombstone(); break;
                    case "wait": phone.Wait(double.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "quit": return;
                    default: Console.WriteLine("lines: tap NAME|TEXT, tap LIST N, hold LIST N, type NAME TEXT, back, flick VX, rotate ORIENTATION, tombstone, wait SECONDS, quit"); continue;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Console.Write(phone.Closed ? "(the app has closed)\n" : phone.Screen());
        }
    }
}
