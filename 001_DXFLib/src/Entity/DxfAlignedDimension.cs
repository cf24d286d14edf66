/*
 * Declares DxfAlignedDimension as a DxfDimension subclass with no members of its own.
 */
namespace DXFLib.Entity
{
    public class DxfAlignedDimension : DxfDimension
    {
    }
}
