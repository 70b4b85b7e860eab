using CommandLine;
using CommandLine.Text;

namespace ImageToZeppOS_CLI
{
    class Options
    {
        [Value(0, Required = true,
            HelpText = "Конвертировать TGA в PNG или PNG в TGA", MetaValue = "tga-to-png или png-to-tga")]
        public string Mode { get; set; }

        /// <summary>
        /// Despite the property name, this is a single file path.
        /// </summary>
        [Option('i', "input", Required = true, HelpText = "Указать исходный сишный файл для конвертации", MetaValue = "")]
        public string ArgInputDir { get; set; }

        [Option('o', "output", Required = true, HelpText = "Указать папку для сохранения выходного файла", MetaValue = "")]
        public string ArgOutputDir { get; set; }

        /// <summary>
        /// Fix is not range-checked here. Values other than 1 to 3 reach Converter unchanged.
        /// </summary>
        [Option('f', "fix", Required = false, HelpText = "Способ коррекции цветовой гаммы RGB при преобразовании в TGA слотов 33121, 33129:" +
            "1 - Цветовая гамма выдерживается без dither effect;" +
            "2 - Цветовая гамма выдерживается с применением dither effect;" +
            "3 - Цветовая гамма выдерживается с применением dither effect при этом нулевая группа цветов размещается в сектор с грубой палитрой" +
            "Способ коррекции цветовой гаммы RGB при преобразовании PNG в TGA слота 33141 выставляется опцией --bigfix", MetaValue = "0,1,2")]
        public int Fix { get; set; }
        [Option(Required = false, HelpText = "Использовать максимальный (hq) - 33141(banks8), минимальный (lq) - 33121, 33129(banks2) слоты TGA при преобразовании TGA в PNG", MetaValue = "")]
        public bool? HighQuality { get; set; }
        [Option('b', "bigfix", Required = false, Default = 256, HelpText = "Пороговое значение кол-ва цветов картинок, которые преобразуются в 33121, 33129 (режим lq) и 33141 (режим hq) банки при преобразовании TGA в PNG", MetaValue = "от 2 до 256")]
        public int BoundaryColorCount { get; set; }
    }
}
