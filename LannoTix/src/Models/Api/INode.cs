/*
 * Tree node contract: an id, an optional parent id, a sibling order, and a Level that can only be
 * set.
 */
namespace LannoTix.Models.Api
{
    public interface INode
    {
        int Id { get; }
        int? ParentId { get; }
        int Order { get; }
        int Level { set; }
    }
}
