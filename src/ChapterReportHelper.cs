/*
 * Holds chapter reports read from storage key "chapterReports". Find returns the report with a
 * given Id, adding a new one if none exists, and changes, including added reports, are stored only
 * when Update saves the whole list.
 */
using System.Collections.Generic;
using com.SoltaTra.Model;

public class ChapterReportHelper
{
    static List<ChapterReport> chapterReports;

    static ChapterReportHelper()
    {
        chapterReports = StorageHelper.Read<List<ChapterReport>>("chapterReports");
    }

    public static ChapterReport Find(int Id)
    {
        ChapterReport exist = chapterReports.Find(m => m.Id == Id);
        if (exist == null)
        {
            exist = new ChapterReport() { Id = Id };
            chapterReports.Add(exist);
        }
        return exist;
    }

    public static void Update()
    {
        StorageHelper.Save(chapterReports, "chapterReports");
    }
}
