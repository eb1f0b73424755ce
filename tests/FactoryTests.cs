/*
 * Checks that the ElectricalDb factories read projects, pages, page formats, drawing sets,
 * installations and locations as they were saved through SqlServerProject. A first project gets
 * its own installation, location and drawing set. A second project is then opened and made
 * current, so the last asserts show lookups by the other project's id still answering. NewRow and
 * AddPage come from ProjectStructureTests through the static using.
 */
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Bentley.Electrical.Data;
using Xunit;
using static BRISATIX.ECAD.DAL.Tests.ProjectStructureTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class FactoryTests
    {
        /// <summary>
        /// The Save methods take the action as an int.
        /// </summary>
        private const int Add = (int)OperatorDB.Action.Add;

        [Fact]
        public void FactoriesReadTheProjectsStructureOfEveryProject()
        {
            int other;
            SqlServerProject db = ProjectDatabase.Open(out other);
            int otherPlant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "OTHER"), Add);
            db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "X1", "installationid", otherPlant), Add);
            db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Other set", "serialno", 1), Add);

            int projectId;
            db = ProjectDatabase.Open(out projectId);
            // Empties the factories' cache once the second project is current, before any of its
            // rows are read.
            ElectricalDb.ClearCache();
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
            int cabinet = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", plant), Add);
            int set = db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add);
            // The page lies in the plant, the cabinet and the drawing set, so each of the page
            // lookups below finds it alone.
            int page = AddPage(db, "1", plant, cabinet, set);

            Assert.Equal(db.GetRowBySQL("SELECT name FROM Project WHERE id = " + projectId)["name"], ElectricalDb.ProjectFactory.GetProjectById(projectId).name);
            // GetProjects lists the other project as well, not only the current one.
            Assert.Contains(ElectricalDb.ProjectFactory.GetProjects(), p => p.id == other);

            Assert.Equal("1", ElectricalDb.PageFactory.GetPageById(page).name);
            Assert.Equal(page, ElectricalDb.PageFactory.GetPageByProject(projectId).Single().id);
            Assert.Equal(page, ElectricalDb.PageFactory.GetPageByDrawingSet(set).Single().id);
            Assert.Equal(page, ElectricalDb.PageFactory.GetPageByLocation(cabinet).Single().id);
            Assert.Equal(page, ElectricalDb.PageFactory.GetPageByInstallation(plant).Single().id);
            // The format id is read from the page, and the project is expected to hold a single
            // format, named A3.
            int format = ElectricalDb.PageFactory.GetPageById(page).pageFormat_id;
            Assert.Equal("A3", ElectricalDb.PageFormatFactory.GetPageFormatById(format).name);
            Assert.Single(ElectricalDb.PageFormatFactory.GetPageFormatByProject(projectId));

            Assert.Equal("Schematics", ElectricalDb.DrawingSetFactory.GetDrawingSetById(set).name);
            Assert.Equal("PLANT", ElectricalDb.InstallationFactory.GetInstallationById(plant).name);
            Assert.Equal(plant, ElectricalDb.InstallationFactory.GetInstallationByName("PLANT", projectId).id);
            Assert.Single(ElectricalDb.InstallationFactory.GetInstallationByProject(projectId));
            Assert.Equal("CAB1", ElectricalDb.LocationFactory.GetLocationById(cabinet).name);
            Assert.Single(ElectricalDb.LocationFactory.GetLocationByInstallation(ElectricalDb.InstallationFactory.GetInstallationById(plant)));

            // a location outside any installation and a page outside any location are passed over
            db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "LOOSE"), Add);
            // Page 2 has only the drawing set, with no installation or location, so it must not
            // show up under the cabinet or the plant.
            AddPage(db, "2", null, null, set);
            Assert.Single(ElectricalDb.LocationFactory.GetLocationByInstallation(ElectricalDb.InstallationFactory.GetInstallationById(plant)));
            Assert.Equal(page, ElectricalDb.PageFactory.GetPageByLocation(cabinet).Single().id);
            Assert.Equal(page, ElectricalDb.PageFactory.GetPageByInstallation(plant).Single().id);

            // another project's rows, while this project is the current one
            Assert.Equal("Other set", ElectricalDb.DrawingSetFactory.GetDrawingSetByProject(other).Single().name);
            Assert.Equal(otherPlant, ElectricalDb.InstallationFactory.GetInstallationByName("OTHER", other).id);
            Assert.Equal("X1", ElectricalDb.LocationFactory.GetLocationByProject(other).Single().name);
            // Name lookups are scoped by project: PLANT exists only in the current project, so
            // asking for it under the other one gives null.
            Assert.Null(ElectricalDb.InstallationFactory.GetInstallationByName("PLANT", other));
        }
    }
}
