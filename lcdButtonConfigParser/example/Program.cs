/*
 * Compiles an XML project into ICF and IGF files from the command line: arguments give the paths,
 * one ServiceParser constructor call does the whole compile, and the program prints either its
 * error message or the files written. It returns 2 for too few arguments, 1 for a compile error
 * and 0 on success.
 */
using System;

namespace lcdButtonConfigParser.Example
{
    /// <summary>
    /// Kompilacja projektu XML do plików ICF i IGF z wiersza poleceń, tak jak w zakładce
    /// "Kompilacja" programu iHMSService.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Użycie: lcdButtonConfigParser.Example.exe projekt.xml wynik.icf wynik.igf [wejście.igf] [katalog_podglądu]");
                return 2;
            }
            // An empty fourth argument counts as no input IGF, so a preview directory can still be
            // given fifth, e.g. p.xml o.icf o.igf "" prev.
            string graphicInput = (args.Length > 3 && args[3].Length > 0) ? args[3] : null;
            string previewDirectory = (args.Length > 4) ? args[4] : null;

            ServiceParser parser = new ServiceParser(args[1], args[2], args[0], graphicInput, 240, 320, previewDirectory);
            // Failure is signalled only by a non-null ParseErrorMessage; nothing is thrown here.
            if (parser.ParseErrorMessage != null)
            {
                Console.WriteLine(parser.ParseErrorMessage);
                return 1;
            }

            // ServiceScene adds a warning that the system space was compiled.
            Console.WriteLine("Kompilacja ukończona pomyślnie." + (parser.ServiceScene ? " Uwaga! Skompilowano przestrzeń systemową!" : ""));
            Console.WriteLine("Pliki wynikowe:");
            Console.WriteLine("\t" + args[1]);
            Console.WriteLine("\t" + args[2]);
            if (previewDirectory != null)
                Console.WriteLine("\t" + previewDirectory);
            return 0;
        }
    }
}
