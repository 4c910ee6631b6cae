/*
 * Kinds of tree entries a filter can target, with None meaning no filter.
 */
namespace WindowsFormsApplication13
{
    public enum TreeViewTypeFilter
    {
        None,
        Category,
        Activity,
        Filter,
        Organisation,
        Restriction,
        Workshift,
        Code,
        Comment,
        Availability,
        Employee
    }
}
