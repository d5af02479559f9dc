// Stand-in phone (cannot run Android here): console front end of Phone. Reads commands from
// standard input and prints the screen after each one.
using System;
using System.IO;

namespace AndroidDevice
{
    static class Program
    {
        const string Help = "commands: tap ID [N] | tap LISTID N [CHILDID] | type ID TEXT | enter ID | pick HH:mm|yyyy-MM-dd | search TEXT | submit TEXT | refresh ID | scroll LISTID | swipe LISTID N [end] | drag ID [N] | menu ID | rotate | back | dialog BUTTON|N | wait [MS] | screen | quit";

        static int Main(string[] args)
        {
            string data = null;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else { Console.Error.WriteLine("usage: AndroidDevice [--data DIR]   (preferences folder; default $LANVINOR_PHONE_DATA or ~/.lanvinor-phone)\n" + Help); return 2; }
            using var phone = new Phone(data);
            Console.WriteLine(Help);
            Console.Write(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var p = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0) continue;
                try
                {
                    switch (p[0])
                    {
                        case "tap":
                            var r = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            bool tapped = r.Length > 2 && phone.IsList(r[1]) ? phone.TapRow(r[1], int.Parse(r[2]), r.Length > 3 ? r[3] : null) : phone.Tap(r[1], r.Length > 2 ? int.Parse(r[2]) : 0);
                            if (!tapped) Console.WriteLine("(nothing happened)");
                            break;
                        case "search": phone.Search(line.Trim().Substring(6).Trim()); break;
                        case "submit": phone.Search(line.Trim().Substring(6).Trim(), true); break;
                        case "type": phone.Type(p[1], p.Length > 2 ? p[2] : ""); break;
                        case "enter": phone.Enter(p[1]); break;
                        case "pick": phone.Pick(p[1]); break;
                        case "menu": phone.Menu(p[1]); break;
                        case "refresh": phone.Refresh(p[1]); break;
                        case "scroll": phone.ScrollToEnd(p[1]); break;
                        case "swipe": var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries); phone.Swipe(w[1], int.Parse(w[2]), w.Length > 3 && w[3] == "end"); break;
                        case "rotate": phone.Rotate(); break;
                        case "drag": phone.Drag(p[1], p.Length > 2 ? int.Parse(p[2]) : 0); break;
                        case "back": phone.Back(); break;
                        case "dialog": phone.Dialog(line.Trim().Substring(6).Trim()); break;
                        case "wait": phone.Wait(p.Length > 1 ? int.Parse(p[1]) : 500); break;
                        case "screen": break;
                        case "quit": return 0;
                        default: Console.WriteLine(Help); continue;
                    }
                }
                catch (Exception e) when (e is InvalidOperationException || e is IndexOutOfRangeException || e is FormatException)
                {
                    Console.WriteLine("error: " + (e is IndexOutOfRangeException ? "missing argument; " + Help : e.Message));
                }
                Console.WriteLine("----");
                Console.Write(phone.Screen());
            }
            return 0;
        }
    }
}
