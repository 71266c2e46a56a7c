using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BelmeRex
{
    /// <summary>
    /// Passes on only the pages PageFrom..PageTo (1-based, both included) of another paginator.
    /// Page 0 of this paginator is page PageFrom of the source. A range past the end of the source
    /// is cut at its last page.
    /// </summary>
    class PageRangeDocumentPaginator : DocumentPaginator
    {
        private DocumentPaginator _paginator;
        private int _startIndex;
        private int _endIndex;

        public PageRangeDocumentPaginator(DocumentPaginator paginator, PageRange pageRange)
        {
            _paginator = paginator;
            _startIndex = pageRange.PageFrom - 1;
            _endIndex = Math.Min(pageRange.PageTo - 1, _paginator.PageCount - 1);
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            return _paginator.GetPage(pageNumber + _startIndex);
        }

        public override bool IsPageCountValid { get { return true; } }

        public override int PageCount { get { return _startIndex > _endIndex ? 0 : _endIndex - _startIndex + 1; } }

        public override Size PageSize
        {
            get { return _paginator.PageSize; }
            set { _paginator.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source { get { return _paginator.Source; } }
    }
}
