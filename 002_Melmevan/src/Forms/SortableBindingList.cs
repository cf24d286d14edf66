/*
 * BindingList that reorders its items either by one property, through the standard IBindingList
 * sort a bound grid starts, or by several columns through Sort. Both paths copy the items and
 * order the copy with comparers from CreatePropComparer. They then rebuild the list with Clear and
 * Add and raise a Reset so bound views redraw. IsSorted, SortProperty and SortDirection back the
 * Core properties that BindingList reports to bound controls.
 */
using Melmevan.Events;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Melmevan.Forms
{

   public class SortableBindingList< T > : BindingList< T >, IMultiColSortableDataSource
   {
      public List< ColSortInfo > ColSortInfoes { get; set; } = new List< ColSortInfo >();
      /// <summary>
      /// Factory that lets callers supply their own PropertyComparer. Without it, a plain
      /// PropertyComparer is used.
      /// </summary>
      public System.Func< PropertyComparer< T > > PropComparerCreater { get; set; }
      protected bool IsSorted { get; set; }
      protected ListSortDirection SortDirection { get; set; }
      protected PropertyDescriptor SortProperty { get; set; }
      protected PropertyComparer< T > PropComparer { get; set; }

      public SortableBindingList() : base()
      {
      }

      public SortableBindingList( IEnumerable< T > enumerable ) : base( enumerable.ToList() )
      {
      }

      public SortableBindingList( List< T > list ) : base( list )
      {
      }

      protected override void ApplySortCore( PropertyDescriptor prop, ListSortDirection direction )
      {
         // The comparer is created once and set up again for each single-property sort.
         if( PropComparer == null ) PropComparer = CreatePropComparer();

         SortProperty = prop;
         SortDirection = direction;

         PropComparer.Init( prop, direction );
         List< T > itemList = new List< T >( this );
         // List.Sort is not stable, so items that compare equal may change places.
         itemList.Sort( PropComparer );

         // Clear and each Add raise their own ListChanged events while the list is rebuilt, before
         // the final Reset.
         this.Clear();
         itemList.ForEach( ( T i ) => Add( i ) );

         IsSorted = true;  //flag as sorted 
         OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1 ) );   //notify subscribers of changed binding list
      }

      protected virtual PropertyComparer< T > CreatePropComparer()
      {
         return ( PropComparerCreater == null ) ? new PropertyComparer< T >() : PropComparerCreater();
      }

      protected override void RemoveSortCore()
      {
         // Items keep their current order; only the sort state is cleared.
         IsSorted = false;
         SortProperty = null;
      }

      protected override bool SupportsSortingCore
      {
         get
         {
            // Lets bound controls such as a DataGridView offer sorting by header click.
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
      /// Stores the sort columns and reorders the items by them: the last clicked column is the
      /// first key and earlier clicks break ties. A column index is the index of the item property
      /// that the grid generated the column from.
      /// </summary>
      public virtual void Sort( List< ColSortInfo > clickInfoes )
      {
         SetColSortInfoes( clickInfoes );
         // A null or empty click list turns sorting off, and the items are left in their current
         // order.
         if( !IsSorted ) return;

         var props = System.Windows.Forms.ListBindingHelper.GetListItemProperties( this );
         var comparers = new List< PropertyComparer< T > >();
         // Walking the clicks backwards puts the last click first. Example: clicks [A asc, B desc]
         // give comparers [B desc, A asc], so items order by B descending, with ties broken by A
         // ascending.
         for( int i = clickInfoes.Count - 1; i >= 0; i-- )
         {
            var comparer = CreatePropComparer();
            // An Index outside the item property list throws here.
            comparer.Init( props[ clickInfoes[ i ].Index ], clickInfoes[ i ].Asc ? ListSortDirection.Ascending : ListSortDirection.Descending );
            comparers.Add( comparer );
         }
         // Each pair is decided by the first comparer that does not return 0, or is 0 if all of
         // them tie. OrderBy is stable, so items that tie on every key keep their current order.
         var itemList = this.OrderBy( i => i, Comparer< T >.Create( ( x, y ) => comparers.Select( c => c.Compare( x, y ) ).FirstOrDefault( r => r != 0 ) ) ).ToList();

         this.Clear();
         itemList.ForEach( ( T i ) => Add( i ) );
         // This path leaves SortProperty and SortDirection as they were.
         OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1 ) );
      }

      public void SetColSortInfoes( List< ColSortInfo > clickInfoes )
      {
         ColSortInfoes = clickInfoes;
         IsSorted = clickInfoes != null && clickInfoes.Count > 0;

         if( !IsSorted )
         {
            SortProperty = null;
         }
      }
   }
}
