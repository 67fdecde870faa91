/*
 * Validates and reads a workbook whose first sheet holds one debt record per row below a header
 * row, and reports outcomes through RetVal objects rather than by throwing. GetCountExcelFile and
 * CheckXLSFile use the same rule for skipping trailing empty rows: a row counts only if one of
 * columns 1–9 has text. CheckXLSFile resets the shared duplicate dictionary and then calls
 * CheckRow for each data row in sheet order, so duplicates are detected across the whole sheet.
 * GetRequestFilter collects the column-1 identifiers whose column-5 status equals a fixed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using OfficeOpenXml;
using Xades;

namespace RSO_GIS
{
    /// <summary>
    /// Result carrier used instead of exceptions: callers check HasError before reading Val.
    /// SetError marks the failure and stores the text, but it leaves Val untouched.
    /// </summary>
    public class RetVal
    {
        public bool HasError;
        public string Message;
        public string Val;
        internal void SetError(string v)
        {
            this.HasError = true;
            this.Message = v;
        }
    }
    
    /// <summary>
    /// Generic twin of RetVal for results that are not strings, such as the identifier set returned
    /// by GetRequestFilter.
    /// </summary>
    public class RetVal<T>
    {
        public bool HasError;
        public string Message;
        public T Val;
        internal void SetError(string v)
        {
            this.HasError = true;
            this.Message = v;
        }
    }
    
    public static class CheckXLS
    {
        /// <summary>
        /// Maps each duplicate-check key to the sheet row that first produced it. CheckXLSFile
        /// replaces it before each scan, and CheckRow reads and fills it.
        /// </summary>
        static Dictionary<string, int> _dict_Dupl = new Dictionary<string, int>();
        
        /// <summary>
        /// Counts the data rows below the header: rows 2 up to the last used row that have text in
        /// at least one of columns 1–9. Example: if the last row is 5 and row 4 is blank in those
        /// columns, Val is "3". Any exception, such as a missing file or an empty sheet with no
        /// Dimension, becomes HasError with the exception text.
        /// </summary>
        public static RetVal GetCountExcelFile(string XlsFileName)
        {
            RetVal retVal = new RetVal();
            try
            {
                FileInfo fileXls = new FileInfo(XlsFileName);
                
                int rows = 0;
                
                // EPPlus needs a license context set before a package is opened.
                OfficeOpenXml.ExcelPackage.LicenseContext = OfficeOpenXml.LicenseContext.NonCommercial;

                using (var excelPackage = new ExcelPackage(fileXls))
                {
                    var myWorksheet = excelPackage.Workbook.Worksheets[0];
                    
                    rows = myWorksheet.Dimension.End.Row;
                    int recCount = 0;

                    for (int i = 2; i <= rows; ++i)
                    {
                        // j < 10 scans columns 1 to 9. The first non-empty cell is enough, so the
                        // inner loop breaks there.
                        for (int j = 1; j < 10; j++)
                        {
                            if (!string.IsNullOrEmpty( myWorksheet.Cells[i, j].Text ))
                            {
                                recCount++;
                                break;
                            }
                        }
                    }
                    rows = recCount;
                }
                // The count is stored as text because RetVal.Val is a string.
                retVal.Val = rows.ToString();
            }
            catch (Exception ex)
            {
                retVal.SetError(ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Справка в XLS файле => получить список XML (ГУИД) со статусом  "Ответ не отправлен"
        /// </summary>
        /// <param name="XlsFileName"></param>
        /// <returns></returns>
        public static RetVal<HashSet<string>> GetRequestFilter(string XlsFileName)
        {
            RetVal<HashSet<string>> retVal = new RetVal<HashSet<string>>();
            try
            {
                HashSet<string> res = new HashSet<string>();
                using (var excelPackage = new ExcelPackage(new FileInfo(XlsFileName)))
                {
                    if (excelPackage.Workbook.Worksheets.Count < 1)
                    {
                        retVal.SetError("Ошибка проверки: в файле отсутствуют листы");
                        return retVal;
                    }
                    // выбираем первый лист Excel по порядку создания.
                    var myWorksheet = excelPackage.Workbook.Worksheets.First();
                    if (myWorksheet.Dimension.End.Row < 1)
                    {
                        retVal.SetError("Ошибка проверки: в файле отсутствуют строки");
                        return retVal;
                    }                    
                    int rows = myWorksheet.Dimension.End.Row; // Get the row count
                    const int column_search = 1;
                    for (int i = 2; i <= rows; ++i) // должны пропустить заголовки
                    {
                        string GUID = myWorksheet.Cells[i, column_search].Text;
                        string RequestState = myWorksheet.Cells[i, 5].Text;
                        // Row 1 is the header. A row is kept only when column 1 has text and
                        // column 5 equals the status text exactly, with no trimming or case
                        // folding. The HashSet drops repeated identifiers.
                        if (!string.IsNullOrEmpty(GUID) && RequestState == "Ответ не отправлен")
                        {
                            res.Add(GUID);
                        }
                    }
                }
                retVal.Val = res;
            }
            catch (Exception ex)
            {
                retVal.SetError(ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Runs the full validation pass and returns a report. HasError is false only when no row
        /// produced a message, and Message always starts with the count of non-empty rows. Unlike
        /// the other readers, it checks that the file exists first, and exceptions from opening the
        /// workbook propagate to the caller.
        /// </summary>
        public static RetVal CheckXLSFile(string XLSFileName)
        {
            RetVal retVal = new RetVal();
            int rows = 0, dataRows = 0;
            String T1 = "";

            // Must be reset before the row loop; otherwise keys left from a previously checked
            // file would be reported as duplicates of this file's rows.
            _dict_Dupl = new Dictionary<string, int>();

            OfficeOpenXml.ExcelPackage.LicenseContext = OfficeOpenXml.LicenseContext.NonCommercial;

            if (!File.Exists(XLSFileName))
            {
                retVal.SetError("Ошибка проверки: файл не найден");
                return retVal;
            }
            using (var excelPackage = new ExcelPackage(new FileInfo(XLSFileName)))
            {
                if (excelPackage.Workbook.Worksheets.Count < 1)
                {
                    retVal.SetError("Ошибка проверки: в файле отсутствуют листы");
                    return retVal;
                }
                // выбираем первый лист Excel по порядку создания.
                var myWorksheet = excelPackage.Workbook.Worksheets.First();
                if (myWorksheet.Dimension == null || myWorksheet.Dimension.End.Row < 1)
                {
                    retVal.SetError("Ошибка проверки: в файле отсутствуют строки");
                    return retVal;
                }
                // Settings are read from disk on every call. The file name must contain the
                // configured OGRN as a case-sensitive substring before any row is examined.
                Settings sett = Settings.Load();
                if (!XLSFileName.Contains(sett.OGRN ?? ""))
                {
                    retVal.SetError("В имени Excel-файла должен содержаться ОГРН организации ("+sett.OGRN+") для исключения ошибок\r\n");
                    return retVal;
                }
                
                rows = myWorksheet.Dimension.End.Row; // Get the row count
                for (int i = 2; i <= rows; ++i) // должны пропустить заголовки
                {
                    // IsRest stays true for rows that are empty in columns 1–9. Such rows are
                    // neither counted nor checked, which matches GetCountExcelFile.
                    bool IsRest = true;
                    for (int j=1;j<10;j++)//если в колонке 1-9 нет данных то считаем, что это лишняя выгрузка excel
                    {
                        if (!string.IsNullOrEmpty(myWorksheet.Cells[i, j].Text)) 
                        {
                            IsRest = false;
                            break;
                        }
                    }
                    if (!IsRest)
                    {
                        dataRows++;
                        // Messages are tagged with the sheet row index i, so the first data row is
                        // reported as row 2.
                        String oneerr = CheckRow(XLSFileName, myWorksheet, i);
                        if (!string.IsNullOrEmpty(oneerr))
                            T1 += "Ошибка в строке №" + i.ToString() + ":\r\n " + oneerr + "\r\n";
                    }
                }
            }
            if (T1 == "")
            {
                retVal.HasError = false;
                retVal.Message = "Записей в файле: " + dataRows.ToString() + "\r\nПроверка выполнена успешно, файл отвечает всем требованиям";
            }
            else
            {
                retVal.HasError = true;
                retVal.Message = "Записей в файле: " + dataRows.ToString() + "\r\n" + T1;
            }
            return retVal;
        }

        /// <summary>
        /// Checks one row and returns all of its messages joined together, or an empty string when
        /// the row is valid. Column 1 is required and must parse as a date. Column 2 is optional
        /// but must parse if present. Columns 3, 6 and 7 are required, and columns 10–12 name
        /// attachment files. Last, the row is compared with earlier rows through _dict_Dupl.
        /// </summary>
        static string CheckRow(string XLSFileName, ExcelWorksheet myWorksheet, int rowNum)
        {
            String T1 = "";

            //конвертация данных из 1 колонки
            String Val1_1 = myWorksheet.Cells[rowNum, 1].Text;
            if (String.IsNullOrWhiteSpace(Val1_1))//В процессе
                T1 = "Не заполнена дата в колонке 'Дата начала периода задолженности'\r\n";
            else
            {
                try
                {
                    // DateTime.Parse uses the current culture, so the accepted date formats follow
                    // the machine's regional settings. Only whether parsing succeeds matters; the
                    // parsed value is discarded.
                    DateTime.Parse(Val1_1);
                }
                catch
                {
                    T1 = "Ошибка даты в колонке 'Дата начала периода задолженности' (" + Val1_1 + ");\r\n";
                }
            }

            //конвертация данных из 2 колонки
            String Val1_2 = myWorksheet.Cells[rowNum, 2].Text;
            if (!String.IsNullOrWhiteSpace(Val1_2))//В процессе
            {
                try
                {
                    DateTime.Parse(Val1_2);
                }
                catch
                {
                    T1 += "Ошибка даты в колонке 'Дата окончания периода задолженности' (" + Val1_2 + ");\r\n";
                }
            }

            //конвертация данных из 3 колонки
            String Val1_3 = myWorksheet.Cells[rowNum, 3].Text;
            if (String.IsNullOrWhiteSpace(Val1_3))//В процессе
                T1 += "Не заполнена колонка 'Идентификатор адреса'\r\n";

            //конвертация данных из 5 колонки
            String Val1_5 = myWorksheet.Cells[rowNum, 5].Text;

            //конвертация данных из 6 колонки
            String Val1_6 = myWorksheet.Cells[rowNum, 6].Text;
            if (String.IsNullOrWhiteSpace(Val1_6))//В процессе
                T1 += "Не заполнена колонка 'Фамилия'\r\n";

            //конвертация данных из 7 колонки
            String Val1_7 = myWorksheet.Cells[rowNum, 7].Text;
            if (String.IsNullOrWhiteSpace(Val1_7))//В процессе
                T1 += "Не заполнена колонка 'Имя'\r\n";

            //конвертация данных из 10 колонки
            String Val1_10 = myWorksheet.Cells[rowNum, 10].Text;
            // Attachment names are resolved against the workbook's folder, so a bare name must sit
            // next to the Excel file. Path.Combine returns a rooted path from the cell unchanged.
            if (!String.IsNullOrWhiteSpace(Val1_10))
            {
                String dirp = Path.GetDirectoryName(XLSFileName);
                String pathToFile = Val1_10;
                pathToFile = Path.Combine(dirp, pathToFile);

                if (!File.Exists(pathToFile))
                    T1 += "В колонке 'Судебное решение' указан несуществующий файл: " + pathToFile + "\r\n";
                else
                {
                    // Only column 10 has its extension checked; columns 11 and 12 are checked only
                    // for existence and size.
                    if (!IsCorrectedExt(pathToFile))
                        T1 += "В колонке 'Судебное решение' указан файл c некорректным расширением: " + pathToFile + ", допускаются PDF, RTF, doc, docx, xls, xlsx, JPEG, JPG, TIFF\r\n";

                    FileInfo pd = new FileInfo(pathToFile);
                    // 5242880 bytes is 5 × 1024 × 1024. A file of exactly that size still passes.
                    if (pd.Length > 5242880)
                        T1 += "Файл более 5Мб: " + pathToFile + "\r\n";
                }
            }

            //конвертация данных из 11 колонки
            String Val1_11 = myWorksheet.Cells[rowNum, 11].Text;
            if (!String.IsNullOrWhiteSpace(Val1_11))
            {
                String dirp = Path.GetDirectoryName(XLSFileName);
                String pathToFile = Val1_11;
                pathToFile = Path.Combine(dirp, pathToFile);

                if (!File.Exists(pathToFile))
                    T1 += "В колонке 'Акт сверки' указан несуществующий файл: " + pathToFile + "\r\n";
                else
                {
                    FileInfo pd = new FileInfo(pathToFile);
                    if (pd.Length > 5242880)
                        T1 += "Файл более 5Мб: " + pathToFile + "\r\n";
                }
            }

            //конвертация данных из 12 колонки
            String Val1_12 = myWorksheet.Cells[rowNum, 12].Text;
            if (!String.IsNullOrWhiteSpace(Val1_12))
            {
                String dirp = Path.GetDirectoryName(XLSFileName);
                String pathToFile = Val1_12;
                pathToFile = Path.Combine(dirp, pathToFile);

                if (!File.Exists(pathToFile))
                    T1 += "В колонке 'Дополнительный файл' указан несуществующий файл: " + pathToFile + "\r\n";
                else
                {
                    FileInfo pd = new FileInfo(pathToFile);
                    if (pd.Length > 5242880)
                        T1 += "Файл более 5Мб: " + pathToFile + "\r\n";
                }
            }

            // The duplicate search runs only when the address identifier in column 3 is present.
            // Three keys are tried in turn. The first combines start date, end date, address and
            // column 5. The second is a one-letter prefix plus start date, address and column 5,
            // and the third is a different prefix plus end date, address and column 5. The
            // prefixes keep the two shorter keys from colliding. Each later key is checked and
            // stored only if the earlier one was new, so a row reports at most one duplicate.
            if (!String.IsNullOrWhiteSpace(Val1_3))
            {
                string key1 = Val1_1 + " " + Val1_2 + " " + Val1_3 + " " + Val1_5;
                
                if (_dict_Dupl.ContainsKey(key1))
                    T1 += "Найден дубль (одинаковый адрес и даты) со строкой №" + _dict_Dupl[key1].ToString() + "\r\n";
                else
                {
                    // The first row wins: later duplicates point to this stored row number.
                    _dict_Dupl.Add(key1, rowNum);

                    // Example: row 2 holds 01.01.2020, 31.12.2020, address A, column 5 value 7,
                    // and row 3 holds 01.01.2020, 30.06.2020, A, 7. Their first keys differ, but
                    // the start-date keys match, so row 3 is reported as a duplicate of row 2.
                    string key2 = "н " + Val1_1 + " " + Val1_3 + " " + Val1_5;
                    if (_dict_Dupl.ContainsKey(key2))
                        T1 += "Найден дубль (одинаковая дата начала суд.задолженности и адрес) со строкой №" + _dict_Dupl[key2].ToString() + "\r\n";
                    else
                    {
                        _dict_Dupl.Add(key2, rowNum);

                        string key3 = "к " + Val1_2 + " " + Val1_3 + " " + Val1_5;
                        if (_dict_Dupl.ContainsKey(key3))
                            T1 += "Найден дубль (одинаковая дата окончания суд.задолженности и адрес) со строкой №" + _dict_Dupl[key3].ToString() + "\r\n";
                        else
                        {
                            _dict_Dupl.Add(key3, rowNum);
                        }
                    }
                }
            }

            return T1;
        }
        
        /// <summary>
        /// Takes the extension, strips its leading dot and upper-cases it before the lookup. For
        /// example, "scan.Jpg" yields "JPG", which is accepted.
        /// </summary>
        static bool IsCorrectedExt(string fName)
        {
            String ext = System.IO.Path.GetExtension(fName).TrimStart(new char[] { '.' }).ToUpper();
			List<String> corrext = new List<string>(new string[] { "PDF", "RTF", "DOC", "DOCX", "XLS", "XLSX", "JPEG", "JPG", "TIFF" });

			if (corrext.Contains(ext))
				return true;
			return false;
        }
    }
}
