using CommandLine;
using CommandLine.Text;
using ImageToZeppOS;
using ImageToZeppOS.Properties;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ImageToZeppOS_CLI
{
    class Program
    {
        /// <summary>
        /// Converts one file. ArgInputDir is the source file, and ArgOutputDir is the target path,
        /// which replaces an existing file.
        /// </summary>
        static void Main(string[] args)
        {
            Parser parser = new Parser(settings =>
            {
                settings.HelpWriter = null;
            });

            var parserResult = parser.ParseArguments<Options>(args);
            parserResult.WithParsed(options =>
            {
                var converter = new Converter();
                var sb = new StringBuilder();
                var msgLines = HelpText.RenderParsingErrorsTextAsLines(parserResult, SentenceBuilder.Create().FormatError, SentenceBuilder.Create().FormatMutuallyExclusiveSetErrors, 0);
                foreach (var line in msgLines)
                {
                    sb.AppendLine(line);
                }
                sb.AppendLine();
                sb.AppendLine($"ImagiToZEEP ({ converter.version}) https://code.example/imagetools/Image2ZeppOS - черновик канала в Telegram https://channel.example/ImageToZeppOS ");
                sb.AppendLine("Использован ImageMagick https://imagemagick.org и magick.net C#, .NET SDK https://github.com/dlemstra/Magick.NET");
                sb.AppendLine("PNG в файл TGA: зашито разрешение 1024 * 1024 - для аватаров и других изображений в теме(skin) с иным разрешением следует выставить свое");
                sb.AppendLine("Способ выбора слота 33121, 33129, 33141 при преобразовании из TGA в PNG выставляется с помощью опции --bigfix, по умолчанию 33121, 33129");
                Console.WriteLine(sb);

                // Any mode other than "png-to-tga" runs TGA to PNG.
                if (options.Mode == "png-to-tga")
                    converter.PngToTgaFile(options.ArgInputDir, options.ArgOutputDir, (int)options.Fix, options.HighQuality, options.BoundaryColorCount);
                else
                    converter.TgaToPngFile(options.ArgInputDir, options.ArgOutputDir, (int)options.Fix);

            }).WithNotParsed(errors =>
            {
                if (errors.Any(e => e.Tag == ErrorType.VersionRequestedError))
                {
                    Console.WriteLine($"ImageToZeppOS CLI { new Converter().version}");
                }
                else
                {
                    var sb = new StringBuilder();
                    var msgLines = HelpText.RenderParsingErrorsTextAsLines(parserResult, SentenceBuilder.Create().FormatError, SentenceBuilder.Create().FormatMutuallyExclusiveSetErrors, 0);
                    
                    foreach (var line in msgLines)
                    {
                        sb.AppendLine(line);
                    }
                    sb.AppendLine();
                    sb.AppendLine($"ImagiToZEEP ({ new Converter().version}) исходный код: https://code.example/imagetools/Image2ZeppOS - черновик канала в Telegram https://channel.example/ImageToZeppOS ");
                    sb.AppendLine("Использован ImageMagick https://imagemagick.org и magick.net C#, .NET SDK https://github.com/dlemstra/Magick.NET");
                    sb.AppendLine("");
                    sb.AppendLine("PNG в файл TGA: разрешение 1024 * 1024 для аватаров и других изображений в теме(skin) с иным разрешением следует выставить свое");
                    sb.AppendLine("Способ выбора слота 33121, 33129, 33141 при преобразовании из TGA в PNG выставляется с помощью опции --bigfix, по умолчанию 33121, 33129");
                    Console.WriteLine(sb);
                }
            });
        }
    }
}
