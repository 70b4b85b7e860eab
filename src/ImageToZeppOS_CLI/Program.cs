/*
 * Command-line front end: parses Options, checks the fix mode and color threshold, then converts
 * the images under the input folder, or a single input file. Each file in a folder is processed
 * through Parallel.ForEach with a fresh Converter, because Converter keeps per-conversion state in
 * fields. With IsFix each file is converted beside its source; otherwise converted files go into a
 * folder under the output root named after their input subfolder. Parse failures print the
 * library's error lines followed by the usage notes.
 */
using CommandLine;
using CommandLine.Text;
using ImageToZeppOS;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ImageToZeppOS_CLI
{
    class Program
    {
        /// <summary>
        /// Parses the mode and options, then converts every top-level subfolder of the input
        /// directory in parallel, or the one file that -i names into the file that -o names.
        /// </summary>
        static void Main(string[] args)
        {
            // With HelpWriter null the parser prints nothing itself, so help, version and error
            // text come only from the WithNotParsed handler below.
            Parser parser = new Parser(settings =>
            {
                settings.HelpWriter = null;
            });

            var parserResult = parser.ParseArguments<Options>(args);
            parserResult.WithParsed(options =>
            {
                var sb = new StringBuilder();
                sb.AppendLine();
                sb.AppendLine("ImagiToZEEP исходный код (v 4.0): https://code.example/imagetools/ImageToZeppOs - черновик канала в Telegram https://channel.example/ImageToZeppOS ");
                sb.AppendLine("Использован ImageMagick https://imagemagick.org и magick.net C#, .NET SDK https://github.com/dlemstra/Magick.NET");
                sb.AppendLine("PNG в файл TGA: зашито разрешение 1024 * 1024 - для аватаров и других изображений в теме(skin) с иным разрешением следует выставить свое");
                sb.AppendLine("Путь к исходной директории и к выходной задается опциями -i и -o соответственно, по умолчанию( ./images и ./output )");
                sb.AppendLine();
                sb.AppendLine(" -f, --fix      Способ коррекции цветовой гаммы RGB при преобразовании в TGA слотов 33121, 33129:");
                sb.AppendLine("                1 - Цветовая гамма выдерживается без dither effect");
                sb.AppendLine("                2 - Цветовая гамма выдерживается с применением dither effect");
                sb.AppendLine("                3 - Цветовая гамма выдерживается с применением dither effect при этом нулевая группа цветов размещается в сектор");
                sb.AppendLine("                    с грубой палитрой");
                sb.AppendLine("                    Способ коррекции цветовой гаммы RGB при преобразовании PNG в TGA слота 33141 выставляется опцией --bigfix");
                sb.AppendLine("");
                sb.AppendLine("Способ выбора слота 33121, 33129, 33141 при преобразовании из TGA в PNG выставляется с помощью опции --bigfix, по умолчанию 33121, 33129");
                Console.WriteLine(sb);

                // Range checks run only without IsFix, because that path ignores Fix and
                // BoundaryColorCount and uses the Converter's defaults.
                if (options.IsFix != true)
                {
                    // Fix must be 1 to 3 and the threshold 2 to 256; if either check fails, a
                    // message is printed and nothing is converted.
                    if (options.Fix > 3 || options.Fix < 1)
                    {
                        Utils.Print("Режим коррекции должен быть от 1 до 3");
                        return;
                    }

                    if (options.BoundaryColorCount > 256 || options.BoundaryColorCount < 2)
                    {
                        Utils.Print("Пороговое значение цветов от 2 до 256");
                        return;
                    }
                }

                long startTime = DateTime.Now.Ticks;

                // Resolved against the current directory; an -i value replaces it and may name
                // either a folder or a single file.
                string inputDir = Path.GetFullPath("images");

                if (options.ArgInputDir != null)
                    inputDir = Path.GetFullPath(options.ArgInputDir);
                if (Directory.Exists(inputDir))
                {
                    if (options.IsFix == true)
                    {
                        // Files lying directly inside inputDir are not visited: only its
                        // subfolders are enumerated, and each subfolder is then searched through
                        // all its nested levels.
                        foreach (string folderName in Directory.EnumerateDirectories(inputDir))
                        {
                            if (options.Mode == "png-to-tga")
                            {
                                // Iterations run concurrently, so console output goes through
                                // Utils.Print, which serializes writes.
                                Parallel.ForEach(Directory.EnumerateFiles(folderName, "*.png", SearchOption.AllDirectories), file =>
                                {
                                    Utils.Print($"{DateTime.Now.ToShortTimeString()}->{Path.GetFileName(file)}");

                                    string srcFilePath = Path.GetFullPath(file);

                                    PngToTgaFileFix(srcFilePath);
                                });
                            }
                            else
                            {
                                Parallel.ForEach(Directory.EnumerateFiles(folderName, "*.tga", SearchOption.AllDirectories), file =>
                                {
                                    Utils.Print($"{DateTime.Now.ToShortTimeString()}->{Path.GetFileName(file)}");

                                    string srcFilePath = Path.GetFullPath(file);

                                    TgaToPngFileFix(srcFilePath);
                                });
                            }
                        }
                    }
                    else
                    {
                        foreach (string folderName in Directory.EnumerateDirectories(inputDir))
                        {
                            // Creates this subfolder's output folder before any of its files are
                            // written; without -o the folder is relative to the current directory.
                            var get_dir = String.Concat(folderName, "/");
                            var Folder = new DirectoryInfo(get_dir);
                            string outputDir = options.ArgOutputDir ?? "output";
                            outputDir = outputDir + "/" + Folder.Name;
                            Directory.CreateDirectory(outputDir);

                            if (options.Mode == "png-to-tga")
                            {
                                Parallel.ForEach(Directory.EnumerateFiles(folderName, "*.png", SearchOption.AllDirectories), file =>
                                {
                                    string fileName = Path.GetFileNameWithoutExtension(file);
                                    Utils.Print($"{DateTime.Now.ToShortTimeString()}->{Path.GetFileName(file)}");
                                    string srcFilePath = Path.GetFullPath(file);
                                    // A new Converter per iteration keeps each file's width and
                                    // palette fields apart from concurrent iterations.
                                    Converter converter = new Converter();
                                    converter.PngToTgaFile(srcFilePath, Path.Combine(outputDir, fileName + ".tga"), options.Fix, options.HighQuality, options.BoundaryColorCount);
                                });
                            }
                            else
                            {
                                Parallel.ForEach(Directory.EnumerateFiles(folderName, "*.tga", SearchOption.AllDirectories), file =>
                                {
                                    string fileName = Path.GetFileNameWithoutExtension(file);

                                    Utils.Print($"{DateTime.Now.ToShortTimeString()}->{Path.GetFileName(file)}");

                                    string srcFilePath = Path.GetFullPath(file);
                                    Converter converter = new Converter();
                                    converter.TgaToPngFile(srcFilePath, Path.Combine(outputDir, fileName + ".png"), options.Fix);
                                });
                            }
                        }
                    }
                }
                else if (File.Exists(inputDir))
                {
                    Converter converter = new Converter();
                    if (options.Mode == "png-to-tga")
                        converter.PngToTgaFile(options.ArgInputDir, options.ArgOutputDir, options.Fix, options.HighQuality, options.BoundaryColorCount);
                    else
                        converter.TgaToPngFile(options.ArgInputDir, options.ArgOutputDir, options.Fix);
                }
                // Parallel.ForEach returns only after all its iterations finish, so the time
                // covers every file; elapsed ticks divided by TicksPerMillisecond give
                // milliseconds, so 25,000,000 ticks are 2,500 ms.
                Console.WriteLine(string.Format("Все файлы были успешно конвертированы. Время преобразования: {0}", Utils.GetRunTimeCode((DateTime.Now.Ticks - startTime) / TimeSpan.TicksPerMillisecond)));

            }).WithNotParsed(errors =>
            {
                // The version request is handled apart from other errors and prints only the
                // version string.
                if (errors.Any(e => e.Tag == ErrorType.VersionRequestedError))
                {
                    Console.WriteLine(Utils.GetVersionStr());
                }
                else
                {
                    var sb = new StringBuilder();
                    // Renders the parse errors with the library's standard wording at indent 0,
                    // ahead of the same notes shown on a parsed run.
                    var msgLines = HelpText.RenderParsingErrorsTextAsLines(parserResult, SentenceBuilder.Create().FormatError, SentenceBuilder.Create().FormatMutuallyExclusiveSetErrors, 0);
                    
                    foreach (var line in msgLines)
                    {
                        sb.AppendLine(line);
                    }
                    sb.AppendLine();
                    sb.AppendLine("ImagiToZEEP исходный код (v 4.0): https://code.example/imagetools/ImageToZeppOs - черновик канала в Telegram https://channel.example/ImageToZeppOS ");
                    sb.AppendLine("Использован ImageMagick https://imagemagick.org и magick.net C#, .NET SDK https://github.com/dlemstra/Magick.NET");
                    sb.AppendLine("");
                    sb.AppendLine("PNG в файл TGA: разрешение 1024 * 1024 для аватаров и других изображений в теме(skin) с иным разрешением следует выставить свое");
                    sb.AppendLine("Путь к исходной директории и к выходной задается опциями -i и -o соответственно, по умолчанию( ./images и ./output )");
                    sb.AppendLine();
                    sb.AppendLine(" -f, --fix      Способ коррекции цветовой гаммы RGB при преобразовании в TGA слотов 33121, 33129:");
                    sb.AppendLine("                1 - Цветовая гамма выдерживается без dither effect");
                    sb.AppendLine("                2 - Цветовая гамма выдерживается с применением dither effect");
                    sb.AppendLine("                3 - Цветовая гамма выдерживается с применением dither effect при этом нулевая группа цветов размещается в сектор");
                    sb.AppendLine("                    с грубой палитрой");
                    sb.AppendLine("                    Способ коррекции цветовой гаммы RGB при преобразовании PNG в TGA слота 33141 выставляется опцией --bigfix");
                    sb.AppendLine("");
                    sb.AppendLine("Способ выбора слота 33121, 33129, 33141 при преобразовании из TGA в PNG выставляется с помощью опции --bigfix, по умолчанию 33121, 33129");
                    Console.WriteLine(sb);
                }
            });
        }

        /// <summary>
        /// Chains conversions through the temp files srcFilePath + "itztmp1.png" to "itztmp7.png",
        /// named after the source so that parallel calls do not share them. Each step reads the
        /// previous step's output, so the order matters.
        /// </summary>
        public static void PngToTgaFile(string srcFilePath, string newFilePath, int fix_color = 1)
        {
            // Prints the three paths before converting, which shows the temp prefix that the step
            // files share.
            Utils.Print($"{Path.GetFileName(srcFilePath)}");
            
            string srcFilePath_temp = srcFilePath + "itztmp";
            // Eight slots: seven numbered temp files plus the bare srcFilePath_temp, which only
            // makes the loop run an eighth time and is never written.
            string[] files_temp = { srcFilePath_temp + "1.png", srcFilePath_temp + "2.png", srcFilePath_temp + "3.png", srcFilePath_temp + "4.png", srcFilePath_temp + "5.png", srcFilePath_temp + "6.png", srcFilePath_temp + "7.png", srcFilePath_temp };
            
            Console.WriteLine("srcFilePath " + srcFilePath);
            Console.WriteLine("srcFilePath_temp " + srcFilePath_temp);
            Console.WriteLine("newFilePath " + newFilePath);
            for (int i = 0; i < (files_temp.Length); i++)
            {
                Converter converter = new Converter();
                // Step 0 writes a true-color TGA with premultiplied alpha to temp 1, then converts
                // temp 1 straight into newFilePath in mode 3; the last step later writes
                // newFilePath again.
                if (i == 0)
                {
                converter.PngToTgaFile(srcFilePath, files_temp[i], 1, true);//выбор и преобразование значения цвета в hq TGA
                converter.PngToTgaFile(files_temp[i], newFilePath, 3);//макс коррекция TGA в hq TGA
                }
                else if (i <= 6)
                {
                converter.PngToTgaFile(files_temp[i-1], files_temp[i], 2);//подбор значений для 7 банков по 255 цветов
                }
                else
                {
                converter.PngToTgaFile(files_temp[i-1], newFilePath, 3);//сборка файла tga 33141
                }

            }
        }
        /// <summary>
        /// Deletes the source's own TGA, if any, before converting the PNG next to it.
        /// </summary>
        public static void PngToTgaFileFix(string srcFilePath)
        {
            string newFilePath = Path.ChangeExtension(srcFilePath, ".tga");
            // File.Delete does nothing when the file is absent, so a first run needs no existence
            // check.
            File.Delete(newFilePath);

            Converter converter = new Converter();
            // Uses the Converter defaults: fix_color 1 with width padding, and the format chosen
            // automatically at 256 colors.
            converter.PngToTgaFile(
                srcFilePath,
                newFilePath
            );
        }
        /// <summary>
        /// Deletes the source's own PNG, if any, before converting the TGA next to it.
        /// </summary>
        public static void TgaToPngFileFix(string srcFilePath)
        {
            string newFilePath = Path.ChangeExtension(srcFilePath, ".png");
            File.Delete(newFilePath);

            Converter converter = new Converter();
            // fix_color defaults to 1, so color-mapped TGAs have red and blue swapped while
            // decoding.
            converter.TgaToPngFile(
                srcFilePath, 
                newFilePath
            );
        }
    }
}
