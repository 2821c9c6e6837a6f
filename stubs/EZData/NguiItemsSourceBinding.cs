// Stand-in for NData's list binding, NguiItemsSourceBinding (not in the repo): it finds the collection at Path in its
// context and shows an item per element, a copy of Template (an inactive child, which stays hidden) under its own
// object, holding the element in an NguiDataContext of its own, so that the bindings of the copy resolve their paths
// against the element. An element added later adds its copy; once destroyed, the binding stops listening.
using UnityEngine;

public class NguiItemsSourceBinding : NguiBinding
{
    /// The object copied for each element.
    public GameObject Template;

    private EZData.Collection m_collection;

    public override void UpdateBinding()
    {
        EZData.Context ctx = GetContext(Path);
        EZData.Collection collection = ctx != null ? ctx.FindCollection(Path, this) : null;
        if (collection == null) return;
        m_collection = collection;
        collection.OnItemInsert += OnItemInsert;
        for (int i = 0; i < collection.Count; i++) OnItemInsert(i, collection.GetBaseItem(i));
    }

    private void OnDestroy() { if (m_collection != null) m_collection.OnItemInsert -= OnItemInsert; }

    private void OnItemInsert(int position, object element)
    {
        GameObject item = Instantiate(Template, transform);
        item.AddComponent<NguiDataContext>().SetContext((EZData.Context)element);
        item.SetActive(true);
    }
}
