/*
 * Declares the command-line surface for CommandLineParser: a required positional mode and named
 * options bound to properties. Program's conversion path reads Mode, the input and output paths,
 * Fix, IsFix, HighQuality and BoundaryColorCount. Program validates Fix and BoundaryColorCount
 * itself, because these attributes set no ranges.
 */
using CommandLine;
using CommandLine.Text;

namespace ImageToZeppOS_CLI
{
    class Options
    {


        /// <summary>
        /// Program compares this only with "png-to-tga"; any other value, including a misspelling,
        /// runs TGA to PNG.
        /// </summary>
        [Value(0, Required = true,
            HelpText = "Конвертировать TGA в PNG или PNG в TGA", MetaValue = "tga-to-png или png-to-tga")]
        public string Mode { get; set; }



        [Option('i', "input_dir", Required = false, HelpText = "Указать пользовательскую исходную папку для конвертации", MetaValue = "")]
        public string ArgInputDir { get; set; }

        [Option('o', "output_dir", Required = false, HelpText = "Указать пользовательскую папку для сохранения выходных файлов", MetaValue = "")]
        public string ArgOutputDir { get; set; }

        /// <summary>
        /// Has no Default, so it is 0 when -f is omitted, and Program rejects that unless IsFix is
        /// set; values 1 to 3 pass through as the Converter's fix_color.
        /// </summary>
        [Option('f', "fix", Required = false, HelpText = "Способ коррекции цветовой гаммы RGB при преобразовании в TGA слотов 33121, 33129;" +
            "1 - Цветовая гамма выдерживается без dither effect;" +
            "2 - Цветовая гамма выдерживается с применением dither effect;" +
            "3 - Цветовая гамма выдерживается с применением dither effect при этом нулевая группа цветов размещается в сектор с грубой палитрой" +
            "Способ коррекции цветовой гаммы RGB при преобразовании PNG в TGA слота 33141 выставляется опцией --bigfix", MetaValue = "0,1,2,3")]
        public int Fix { get; set; }
        /// <summary>
        /// When true, Program converts each file beside its source with the Converter's defaults
        /// and skips the Fix and threshold checks.
        /// </summary>
        [Option(Required = false, HelpText = "Сохранять PNG без обработки", MetaValue = "")]
        public bool IsFix { get; set; }
        /// <summary>
        /// Nullable: when absent it stays null, and the Converter picks true-color or paletted TGA
        /// by color count; true or false forces the choice on the PNG to TGA path.
        /// </summary>
        [Option(Required = false, HelpText = "Использовать максимальный (hq) - 33141(banks8), минимальный (lq) - 33121, 33129(banks2) слоты TGA при преобразовании TGA в PNG", MetaValue = "")]
        public bool? HighQuality { get; set; }
        /// <summary>
        /// Compared against the image's distinct color count; Program accepts 2 to 256, and at or
        /// above this value the automatic choice writes true-color TGA.
        /// </summary>
        [Option('b', "bigfix", Required = false, Default = 256, HelpText = "Пороговое значение кол-ва цветов картинок, которые преобразуются в 33121, 33129 (режим lq) и 33141 (режим hq) банки при преобразовании TGA в PNG", MetaValue = "от 2 до 256")]
        public int BoundaryColorCount { get; set; }


        [Option('V', "version", Required = false, HelpText = "Версия", MetaValue = "")]
        public bool ArgVersion { get; set; }

        [Option('t', "gsi", Required = false, HelpText = "Боевой поезд")]
        public bool ArgGsi { get; set; }

        [Option('u', "copy_not_found_to_output", Default = false, Required = false,
            HelpText = "Копировать файлы, отсутствующие в новом пакете, в папку вывода", MetaValue = "")]
        public bool ArgCopyNotFoundToOutput { get; set; }

        [Option('n', "copy_not_found_to_input", Required = false,
            HelpText = "Копировать файлы, отсутствующие в новом пакете, в папку исходников", MetaValue = "")]
        public bool ArgCopyNotFoundToInput { get; set; }


        #region gsi

        [Option('c', "color", Required = false, Default = "ff000000", HelpText = "Указать цвет формата ARGB", MetaValue = "")]
        public string ArgColor { get; set; }

        [Option('s', "size", Required = false, Default = 1024, HelpText = "Указать размер преобразуемой картинки", MetaValue = "")]
        public int ArgSize { get; set; }

        #endregion

        [Option('m', "bbm_height", Required = false, Default = 0,
            HelpText =
                "Указать размер верхнего поли-панела; 71 - для 390x390; 85 - для 480x480; 99 - Mate20и Xl,21х Xl, 3; 100 - Mix, Mate30и Xl; 106 - для 454x454 и 466x466",
            MetaValue = "71,85,99,100,106")]
        public int ArgBbmHeight { get; set; }

        [Option("force", Default = false, Required = false, HelpText = "Игнорировать наличие добавленных поли-панелей в снэпшоте iqt", MetaValue = "")]
        public bool ArgForce { get; set; }

        #region Распаковать

        [Option('e', "extract", Required = false, HelpText = "Извлечь иконки из пакета")]
        public bool ArgExtract { get; set; }

        [Option('j', "jpg", Required = false, Default = "jpg", HelpText = "Указать расширение извлекаемого изображения", MetaValue = "x,jpg,png")]
        public string ArgJpg { get; set; }

        [Option('q', "jpg_cvalue", Required = false, Default = "100", HelpText = "Указать качество извлекаемого изображения", MetaValue = "[0...100]")]
        public string ArgJpgQuality { get; set; }

        #endregion

        #region Кастом упаковка

        [Option('p', "pack", Required = false, HelpText = "Кастом упаковка")]
        public bool ArgPack { get; set; }

        [Option('z', "zip", Required = false, HelpText = "Кастом упаковка в зип формате")]
        public bool ArgZip { get; set; }

        [Option('1', "main_version", Required = false, HelpText = "Новое значение поля <version> файла iqt. Тег появится, если был в оригинале")]
        public string ArgVersionMain { get; set; }

        [Option('2', "dev_version", Required = false, HelpText = "Новое значение поля <dev_version> файла iqt. Тег появится, если был в оригинале")]
        public string ArgDevVersion { get; set; }

        [Option('3', "config_version", Default = "1.0", Required = false, HelpText = "Новое значение поля <config version> файла cfg", MetaValue = "")]
        public string ArgConfigVersion { get; set; }

        #endregion
    }
}
