/*
 * Loads debt records from the first sheet of a workbook into DolgInfoClass objects. It also
 * normalises address identifiers and apartment text so they can be compared reliably. ReadFromXLS
 * fills only the input fields; isFound, isSend, requestGUID, requestNum and search_msg are not set
 * here. GetOpis formats one record as an aligned text line.
 */
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RSO_GIS
{
    public class DolgInfoClass
    {
        public bool? isFound;//результат
        public bool isSend;
        public string requestGUID;//результат
        public string requestNum;//результат

        public DateTime dt1;
        public DateTime dt2;
        /// <summary>
        /// True when column 2 was empty; in that case dt2 holds the load time rather than a value
        /// from the sheet.
        /// </summary>
        public bool isDt2Empty;

        public string addr;//оригинальный адрес по инв - необходимо сравнить с результатом по думформатам
        public string addrGUID;
        public string addrGUID_tr;//для сравнения
        public string addrKV;
        public string addrKV_tr;//для сравнения

        public string famil;
        public string imja;
        public string otch;
        //SNILS
        public string SNILS;
        public string search_msg;//результат

        public string fName1;
        public string fName2;
        public string fName3;
        public string dopInfo;

        public string GetOpis()
        {
            // When there is no end date, eleven spaces stand in for "-" plus a short date. This
            // keeps the line aligned whenever the short date is ten characters long.
            string _dt2 = isDt2Empty ? "           " : "-" + dt2.ToShortDateString();
            return dt1.ToShortDateString() + _dt2 + " " + addrGUID + " " + addr.PadRight(60) + " " + addrKV.PadRight(10) + " " + famil + " " + imja + " " + otch;
        }

        /// <summary>
        /// Reads rows 2 up to the last used row and skips every row whose column 1 is empty. Dates
        /// go through Convert.ToDateTime, which throws on unparsable text. Nothing here catches
        /// that exception, so one bad date ends the whole read.
        /// </summary>
        public static List<DolgInfoClass> ReadFromXLS(string fName)
        {
            List<DolgInfoClass> ret = new List<DolgInfoClass>();

            // A blank name returns an empty list without opening any file.
            if (string.IsNullOrWhiteSpace(fName))
                return ret;
            using (var excelPackage = new ExcelPackage(new FileInfo(fName)))
            {
                OfficeOpenXml.ExcelPackage.LicenseContext = OfficeOpenXml.LicenseContext.NonCommercial;
                var myWorksheet = excelPackage.Workbook.Worksheets.First();

                int rows = myWorksheet.Dimension.End.Row;
                for (int i = 2; i <= rows; ++i) // должны пропустить заголовки
                {
                    string tt1 = myWorksheet.Cells[i, 1].Text; //Дата начала периода задолженности
                    string tt2 = myWorksheet.Cells[i, 2].Text; //Дата окончания периода задолженности = пустая если вф работали на дату обращения
                    string tt3 = myWorksheet.Cells[i, 3].Text; //Идентификатор адреса
                    string tt4 = myWorksheet.Cells[i, 4].Text; //Муниципальный идентификатор контрагента = не заполняется если договарник физики                    
                    string tt5 = myWorksheet.Cells[i, 5].Text; //№ лицевого счета плательщика Поставщика информации
                    string tt6 = myWorksheet.Cells[i, 6].Text; //Фамилия
                    string tt7 = myWorksheet.Cells[i, 7].Text; //Имя
                    string tt8 = myWorksheet.Cells[i, 8].Text; //Отчество
                    string tt9 = myWorksheet.Cells[i, 9].Text; //СНИЛС
                    string tt10 = myWorksheet.Cells[i, 10].Text; //Судебное решение
                    string tt11 = myWorksheet.Cells[i, 11].Text; //Акт сверки
                    string tt12 = myWorksheet.Cells[i, 12].Text; //Доп.инфо
                    string tt13 = myWorksheet.Cells[i, 13].Text; // Доп.инфо 2

                    DolgInfoClass r1 = new DolgInfoClass();

                    if (!String.IsNullOrEmpty(tt1))
                    {
                        r1.dt1 = Convert.ToDateTime(tt1);

                        if (!String.IsNullOrEmpty(tt2))
                            r1.dt2 = Convert.ToDateTime(tt2);
                        else
                        {
                            r1.dt2 = DateTime.Now;
                            r1.isDt2Empty = true;
                        }
                        // Column 4 goes into addr and column 3 into addrGUID. The _tr fields hold
                        // normalised copies used for comparison.
                        r1.addr = tt4;
                        r1.addrGUID = tt3;
                        r1.addrGUID_tr = TransformGUID(tt3);
                        r1.addrKV = tt5;
                        r1.addrKV_tr = TransformKV(tt5);
                        r1.famil = tt6;
                        r1.imja = tt7;
                        r1.otch = tt8;
                        // SNILS is stored without spaces and hyphens.
                        r1.SNILS = tt9.Replace(" ", "").Replace("-", "");
                        r1.fName1 = tt10;
                        r1.fName2 = tt11;
                        r1.fName3 = tt12;
                        r1.dopInfo = tt13;
                        ret.Add(r1);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Upper-cases the text and removes hyphens and spaces, so differently formatted forms of
        /// the same GUID compare equal.
        /// </summary>
        public static string TransformGUID(string str)
        {
            return str.ToUpper().Replace("-", "").Replace(" ", "");
        }

        /// <summary>
        /// Canonicalises apartment text in several steps. It upper-cases and trims the text,
        /// unifies room abbreviations, and replaces each double space with one. It then drops
        /// hyphens, slashes, commas and dots, and maps a placeholder value to empty. Finally it
        /// shortens the apartment, room and building words and cuts everything from the first "ЛС".
        /// Example: "квартира 5, ком. 3" becomes "КВ 5 КОМН 3".
        /// </summary>
        public static string TransformKV(string str)
        {
            string res = str.ToUpper().Trim().Replace("КОМ.", "КОМН").Replace("  ", " ").Replace("-", "").Replace("/", "").Replace(",", "").Replace(".", "");
            if (res == "ЗНАЧЕНИЕ НЕ ЗАДАНО")
                res = "";
            // The longer word is replaced first; otherwise replacing "КВАРТ" would leave its "ИРА"
            // tail behind.
            res = res.Replace("КВАРТИРА", "КВ").Replace("КВАРТ", "КВ");
            res = res.Replace("КОМНАТА", "КОМН").Replace("КМНТ", "КОМН");
            res = res.Replace("КОРПУС", "КОРП");
            if (res.Contains("ЛС"))
                res = res.Substring(0, res.IndexOf("ЛС")).Trim();
            return res;
        }
    }
}
