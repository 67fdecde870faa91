// Стенд программы обновления поставщика _updater.exe (её здесь нет).
// _updater.exe "<архив обновления>": распаковывает архив в папку программы (папку самого _updater.exe)
// поверх её файлов, повторяя попытку, пока файл занят (программа ещё не завершилась), и удаляет архив.
// Программу заново не запускает: новую версию пользователь запускает сам.
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;

namespace RSO_GIS.Updater
{
    static class Program
    {
        static void Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            using (ZipArchive zip = ZipFile.OpenRead(args[0]))
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string fName = Path.Combine(dir, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(fName));
                    if (entry.Name == "")
                        continue;
                    for (int i = 1; ; i++)
                        try
                        {
                            entry.ExtractToFile(fName, true);
                            break;
                        }
                        catch (IOException) when (i < 60)
                        {
                            Thread.Sleep(1000);
                        }
                }
            File.Delete(args[0]);
        }
    }
}
