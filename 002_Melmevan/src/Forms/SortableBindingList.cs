using Melmevan.Events;
using Melmevan.Interface;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Melmevan.Forms
{

   /// <summary>
   /// Binding list that supports single-column sorting through a PropertyComparer and stores
   /// multi-column sort settings for a grid.
   /// </summary>
   public class SortableBindingList< T > : BindingList< T >, IMultiColSortableDataSource
   {
      public List< ColSortInfo > ColSortInfoes { get; set; } = new List< ColSortInfo >();
      public System.Func< PropertyComparer< T > > PropComparerCreater { get; set; }
      protected bool IsSorted { get; set; }
      protected ListSortDirection SortDirection { get; set; }
      protected PropertyDescriptor SortProperty { get; set; }
      protected PropertyComparer< T > PropComparer { get; set; }

      public SortableBindingList() : base()
      {
      }

      /// <summary>
      /// The sequence is copied into a new list first; the list-taking constructor below wraps the
      /// caller's list directly.
      /// </summary>
      public SortableBindingList( IEnumerable< T > enumerable ) : base( enumerable.ToList() )
      {
      }

      public SortableBindingList( List< T > list ) : base( list )
      {
      }

      protected override void ApplySortCore( PropertyDescriptor prop, ListSortDirection direction )
      {
         // The comparer is created once on first sort and reused; later changes to
         // PropComparerCreater have no effect after that.
         if( PropComparer == null ) PropComparer = CreatePropComparer();

         SortProperty = prop;
         SortDirection = direction;

         PropComparer.Init( prop, direction );
         List< T > itemList = new List< T >( this );
         itemList.Sort( PropComparer );

         // The list is cleared and refilled, raising a change per item, and a Reset is raised at
         // the end so bound grids redraw once with the final order.
         this.Clear();
         itemList.ForEach( ( T i ) => Add( i ) );

         IsSorted = true;  //flag as sorted 
         OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1 ) );   //notify subscribers of changed binding list
      }

      protected virtual PropertyComparer< T > CreatePropComparer()
      {
         // The factory lets callers supply a comparer subclass without deriving from this list.
         return ( PropComparerCreater == null ) ? new PropertyComparer< T >() : PropComparerCreater();
      }

      protected override void RemoveSortCore()
      {
         // Sort direction is kept; only the sort flag and property are cleared.
         IsSorted = false;
         SortProperty = null;
      }

      protected override bool SupportsSortingCore
      {
         get
         {
            return true;
         }
      }

      protected override ListSortDirection SortDirectionCore
      {
         get
         {
            return SortDirection;
         }
      }

      protected override PropertyDescriptor SortPropertyCore
      {
         get
         {
            return SortProperty;
         }
      }

      protected override bool IsSortedCore
      {
         get
         {
            return IsSorted;
         }
      }

      /// <summary>
      /// Only stores the sort columns; the items themselves are not reordered here.
      /// </summary>
      public virtual void Sort( List< ColSortInfo > clickInfoes )
      {
         SetColSortInfoes( clickInfoes );
      }

      public void SetColSortInfoes( List< ColSortInfo > clickInfoes )
      {
         ColSortInfoes = clickInfoes;
         // A null or empty column list counts as unsorted.
         IsSorted = clickInfoes != null && clickInfoes.Count > 0;

         if( !IsSorted )
         {
            SortProperty = null;
         }
      }
   }
}
