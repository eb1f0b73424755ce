/*
 * Tests the single progress dialog, two DevExpress localizers, and CustomGridCell as a hash key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.DAL.Localization;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraLayout.Localization;
using DevExpress.XtraPrinting.Localization;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class UserInterfaceTests
    {
        [Fact]
        public void ProgressDialogShowsTextAndProgressUntilClosed()
        {
            DProgressBar progress = DProgressBar.GetInstance();
            // GetInstance gives the same dialog until it is closed; after Close it is disposed and
            // the next call makes a new one.
            Assert.Same(progress, DProgressBar.GetInstance());
            progress.Show();
            progress.ShowProgressText("Converting pages");
            // The bar is taken as the first control of the dialog.
            ProgressBar bar = (ProgressBar)progress.Controls[0];
            for (int value = 0; value <= 100; value += 25)
            {
                progress.UpdateProgress(value);
                // DoEvents lets the form handle pending messages before the bar value is read.
                Application.DoEvents();
                Assert.Equal(value, bar.Value);
            }
            Assert.Equal("Converting pages", progress.Text);
            // 101 is above the bar's default maximum of 100, so the Value setter of ProgressBar
            // throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => progress.UpdateProgress(101));

            progress.Close();
            Assert.True(progress.IsDisposed);
            Assert.NotSame(progress, DProgressBar.GetInstance());
        }

        [Fact]
        public void LocalizersTakeTheResourceTextOrFallBackToTheirBase()
        {
            Assert.Equal("Print Preview", new CustomPreviewLocalizer().GetLocalizedString(PreviewStringId.PreviewForm_Caption));
            // A layout string not found in the resources falls back to the text of the base
            // LayoutLocalizer.
            Assert.Equal(new LayoutLocalizer().GetLocalizedString(LayoutStringId.CustomizationFormTitle),
                new CustomLayoutLocalizer().GetLocalizedString(LayoutStringId.CustomizationFormTitle));
        }

        [Fact]
        public void GridCellsAreTheSameKeyForTheSameRowAndColumn()
        {
            // Two cells are equal only with the same row and the same column instance; a new
            // column with the same AbsoluteIndex gives another key.
            GridColumn column = new GridColumn { AbsoluteIndex = 2 };
            HashSet<CustomGridCell> cells = new HashSet<CustomGridCell> { new CustomGridCell(3, column) };
            Assert.Contains(new CustomGridCell(3, column), cells);
            Assert.DoesNotContain(new CustomGridCell(4, column), cells);
            Assert.DoesNotContain(new CustomGridCell(3, new GridColumn { AbsoluteIndex = 2 }), cells);
        }
    }
}
