/*Пустые строки
Положительные - файлы есть в ЕСУЖФ,т.е по ним есть ответы
Отрицательные - файлов нет в ЕСУЖФ, т.е по ним ответов и не будет
Ошибки при входном xls- в силу ошибочных исходок (ТАС) не удается построить запрос*/


namespace RSO_GIS
{
    /// <summary>
    /// Plain holder for one organisation's statistics row. Every count is a string field, and the
    /// class has no logic of its own.
    /// </summary>
    public class StatItem
    {
        public string OGRN;
        public string XLSRec;
        public string GISRecTotal;
        public string RecFind;
        public string RecNotFound;
        public string RecPartial;
    }
}
