/*
 * Console helpers shared by the CLI: locked colored printing for parallel loops, the version
 * banner and elapsed-time formatting.
 */
using System;

namespace ImageToZeppOS_CLI
{
    static class Utils
    {
        public const string AppVersion = "v3.1";

        public static void Print(string value, ConsoleColor color = ConsoleColor.White)
        {
            // Locking typeof(Utils) keeps the color change, the write and the reset together, so
            // concurrent prints cannot leave another thread's line in the wrong color.
            lock (typeof(Utils))
            {
                Console.ForegroundColor = color;
                Console.WriteLine(value);
                Console.ResetColor();
            }
        }

        public static string GetVersionStr()
        {
            return $"ImiToZEEP CLI версия {Utils.AppVersion}";
        }

        ////<summary>
        /// Вывод времени выполнения
        ///</summary>
        public static string GetRunTimeCode(long time)
        {
            int hours;
            int minutes;
            int seconds;

            int shours;
            int sminutes;
            int sseconds;
            int sMilliseconds;

            // Splits milliseconds into hours, minutes, seconds and milliseconds: 3,723,456 ms
            // gives 1ч 2м 3с 456мс.
            shours = Convert.ToInt32(time / 3600000);
            minutes = Convert.ToInt32((time % 3600000) / 60000);
            seconds = Convert.ToInt32((time % 3600000) % 60000 / 1000);
            sMilliseconds = Convert.ToInt32((time % 3600000) % 60000 % 1000);

            sminutes = Convert.ToInt32(minutes / 60);
            minutes = Convert.ToInt32(minutes % 60);
            hours = Convert.ToInt32(sminutes / 60);
            sminutes = Convert.ToInt32(sminutes % 60);
            sseconds = Convert.ToInt32(seconds / 60);
            seconds = Convert.ToInt32(seconds % 60);

            return $"{shours}ч {minutes}м {seconds}с {sMilliseconds}мс";
        }
    }
}
