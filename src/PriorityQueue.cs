/*
 * Keeps elements in a binary min-heap stored in a list, where the comparer's smaller priority is
 * dequeued first. A dictionary maps each element to its heap index, so Contains and UpdatePriority
 * need no scan. Swap and RemoveAt rewrite the dictionary entries of every element they move.
 * Enumeration rebuilds a copy and drains it, which yields elements in priority order and leaves
 * the queue unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PriorityQueue<TElement, TPriority> : IEnumerable<TElement>
{
    private readonly List<(TElement Element, TPriority Priority)> _heap;
    /// <summary>
    /// Holds one index per distinct element; when duplicates are allowed, it points at only one of
    /// the copies.
    /// </summary>
    private readonly Dictionary<TElement, int> _elementIndices;
    private readonly IComparer<TPriority> _priorityComparer;

    public int Count => _heap.Count;
    public bool AllowDuplicates { get; }

    /// <summary>
    /// 创建带可选自定义优先级比较器的优先级队列
    /// </summary>
    /// <param name="priorityComparer">优先级比较器（null时使用默认）</param>
    /// <param name="allowDuplicates">是否允许重复元素</param>
    public PriorityQueue(
        IComparer<TPriority> priorityComparer = null,
        bool allowDuplicates = false)
    {
        _heap = new List<(TElement, TPriority)>();
        _elementIndices = new Dictionary<TElement, int>();
        _priorityComparer = priorityComparer ?? Comparer<TPriority>.Default;
        AllowDuplicates = allowDuplicates;
    }

    /// <summary>
    /// 添加元素到队列
    /// </summary>
    public void Enqueue(TElement element, TPriority priority)
    {
        if (!AllowDuplicates && _elementIndices.ContainsKey(element))
            throw new InvalidOperationException("Duplicate element");

        _heap.Add((element, priority));
        int currentIndex = _heap.Count - 1;
        // When duplicates are allowed, re-adding an element points its entry at the new copy.
        _elementIndices[element] = currentIndex;
        // Sifting up from the last slot restores heap order; e.g. a new smallest priority climbs
        // from slot 4 to 1 to 0 through the parent (i − 1) / 2.
        HeapifyUp(currentIndex);
    }

    /// <summary>
    /// 取出并返回最高优先级元素
    /// </summary>
    public TElement Dequeue()
    {
        if (_heap.Count == 0) throw new InvalidOperationException("Queue is empty");

        // Slot 0 always holds a smallest priority; ties do not come out in insertion order.
        TElement topElement = _heap[0].Element;
        RemoveAt(0);
        return topElement;
    }

    /// <summary>
    /// 查看最高优先级元素（不取出）
    /// </summary>
    public TElement Peek()
    {
        if (_heap.Count == 0) throw new InvalidOperationException("Queue is empty");
        return _heap[0].Element;
    }

    /// <summary>
    /// 更新元素优先级
    /// </summary>
    public void UpdatePriority(TElement element, TPriority newPriority)
    {
        if (!_elementIndices.TryGetValue(element, out int index))
            throw new KeyNotFoundException("Element not found");

        TPriority oldPriority = _heap[index].Priority;
        _heap[index] = (element, newPriority);

        // A smaller new priority can only break order with the parent, and a larger one only with
        // the children, so one direction is enough; an equal priority needs no move.
        int priorityComparison = _priorityComparer.Compare(newPriority, oldPriority);
        if (priorityComparison < 0)
        {
            HeapifyUp(index);
        }
        else if (priorityComparison > 0)
        {
            HeapifyDown(index);
        }
    }

    #region Heap Management

    private void HeapifyUp(int index)
    {
        while (index > 0)
        {
            int parentIndex = (index - 1) / 2;
            // Stops on equal priority, so a node climbs only above strictly larger parents.
            if (CompareNodes(index, parentIndex) >= 0) break;

            Swap(index, parentIndex);
            index = parentIndex;
        }
    }

    private void HeapifyDown(int index)
    {
        int lastIndex = _heap.Count - 1;
        while (true)
        {
            int leftChildIndex = 2 * index + 1;
            int rightChildIndex = 2 * index + 2;
            // Picks the smallest of the node and its children and prefers the left child on ties;
            // e.g. index 1 checks children 3 and 4.
            int highestPriorityIndex = index;

            if (leftChildIndex <= lastIndex && 
                CompareNodes(leftChildIndex, highestPriorityIndex) < 0)
            {
                highestPriorityIndex = leftChildIndex;
            }

            if (rightChildIndex <= lastIndex && 
                CompareNodes(rightChildIndex, highestPriorityIndex) < 0)
            {
                highestPriorityIndex = rightChildIndex;
            }

            if (highestPriorityIndex == index) break;

            Swap(index, highestPriorityIndex);
            index = highestPriorityIndex;
        }
    }

    /// <summary>
    /// 比较两个节点的优先级
    /// 负数：A优先级更高（优先出队）
    /// </summary>
    private int CompareNodes(int indexA, int indexB)
    {
        return _priorityComparer.Compare(_heap[indexA].Priority, _heap[indexB].Priority);
    }

    /// <summary>
    /// Index entries are read from the slots before the swap, so the dictionary and the heap agree
    /// afterwards.
    /// </summary>
    private void Swap(int indexA, int indexB)
    {
        // 更新索引字典
        _elementIndices[_heap[indexA].Element] = indexB;
        _elementIndices[_heap[indexB].Element] = indexA;
        
        // 交换堆中位置
        (_heap[indexA], _heap[indexB]) = (_heap[indexB], _heap[indexA]);
    }

    private void RemoveAt(int index)
    {
        int lastIndex = _heap.Count - 1;
        // 更新被移除元素的索引记录
        TElement element = _heap[index].Element;
        _elementIndices.Remove(element);
        // With duplicates, a copy that remains keeps the element's entry (moves and swaps below keep it current).
        for (int i = 0; AllowDuplicates && i <= lastIndex; i++)
        {
            if (i != index && _elementIndices.Comparer.Equals(_heap[i].Element, element))
            {
                _elementIndices[element] = i;
                break;
            }
        }
        
        if (index == lastIndex)
        {
            // 如果移除的是最后一个元素，直接删除即可
            _heap.RemoveAt(lastIndex);
            return;
        }
        
        // 将最后一个元素放到要移除的位置
        _heap[index] = _heap[lastIndex];
        _heap.RemoveAt(lastIndex);
        // 更新被移动元素的索引
        _elementIndices[_heap[index].Element] = index;

        // 调整堆结构，选择 HeapifyUp 或 HeapifyDown
        int parentIndex = (index - 1) / 2;
        // The element moved in from the end may belong above or below this slot, so it sifts up if
        // it is smaller than its parent and sifts down otherwise.
        if (index > 0 && CompareNodes(index, parentIndex) < 0)
        {
            HeapifyUp(index);
        }
        else
        {
            HeapifyDown(index);
        }
    }
    #endregion

    public bool Contains(TElement element) => _elementIndices.ContainsKey(element);

    public void Clear()
    {
        _heap.Clear();
        _elementIndices.Clear();
    }
    

    #region IEnumerable Implementation

    public IEnumerator<TElement> GetEnumerator()
    {
        // The copy uses the same comparer and duplicate rule, so every stored item enqueues
        // without error.
        PriorityQueue<TElement, TPriority> queueCopy = 
            new PriorityQueue<TElement, TPriority>(_priorityComparer, AllowDuplicates);

        foreach (var item in _heap)
        {
            queueCopy.Enqueue(item.Element, item.Priority);
        }

        // Each step costs one dequeue, so a full pass is O(n log n).
        while (queueCopy.Count > 0)
        {
            yield return queueCopy.Dequeue();
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    #endregion
}
