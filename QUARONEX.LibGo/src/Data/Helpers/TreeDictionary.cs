using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// A node of a tree of named sub-nodes and named leaves, each leaf a blob of the owning
/// <see cref="TreeDictionaryObject"/>; the tree with its keys and blob headers is written into the
/// owner's own data.
/// </summary>
public sealed class TreeDictionary
{
    private readonly StoredObject owner;
    private readonly Dictionary<string, TreeDictionary> subNodes = new();
    private readonly Dictionary<string, Blob> leaves = new();

    internal TreeDictionary(StoredObject owner)
    {
        this.owner = owner;
    }

    internal TreeDictionary(StoredObject owner, BinaryReader br) : this(owner)
    {
        var leafCount = br.ReadInt32();
        for (int i = 0; i < leafCount; i++)
            leaves[br.ReadString()] = new Blob(br);

        var nodeCount = br.ReadInt32();
        for (int i = 0; i < nodeCount; i++)
            subNodes[br.ReadString()] = new TreeDictionary(owner, br);
    }

    internal void ExportTo(BinaryWriter bw)
    {
        lock (leaves)
        {
            bw.Write(leaves.Count);
            foreach (var (key, blob) in leaves)
            {
                bw.Write(key);
                blob.ExportTo(bw);
            }
        }

        lock (subNodes)
        {
            bw.Write(subNodes.Count);
            foreach (var (key, node) in subNodes)
            {
                bw.Write(key);
                node.ExportTo(bw);
            }
        }
    }

    public TreeDictionary? GetSubNode(string key)
    {
        lock (subNodes)
            return subNodes.GetValueOrDefault(key);
    }

    public TreeDictionary GetOrCreateSubNode(string key)
    {
        lock (subNodes)
        {
            if (!subNodes.TryGetValue(key, out var node))
            {
                node = new TreeDictionary(owner);
                subNodes.Add(key, node);
                owner.SetModified();
            }

            return node;
        }
    }

    /// <summary>
    /// Reads the leaf's data into target, uncompressed; false (and target empty) when there is no
    /// such leaf.
    /// </summary>
    public bool ReadLeaf(string key, BufferHandler<byte> target)
    {
        return ChildBlobs.Read(owner, () =>
        {
            lock (leaves)
                return leaves.GetValueOrDefault(key);
        }, target);
    }

    /// <summary>
    /// Stores data as the leaf, replacing one of the same key.
    /// </summary>
    public void WriteLeaf(string key, ReadOnlySpan<byte> data, long initialUncompressedCount, CompressionType useCompression)
    {
        ChildBlobs.Write(owner, data, initialUncompressedCount, useCompression, b =>
        {
            lock (leaves)
            {
                leaves.TryGetValue(key, out var old);
                leaves[key] = b;
                return old;
            }
        });
    }

    /// <summary>
    /// Copies the leaves and sub-nodes of source into target, keeping the data as stored; a leaf
    /// target already holds is kept.
    /// </summary>
    public static void CopyContents(TreeDictionary source, TreeDictionary target)
    {
        KeyValuePair<string, Blob>[] sourceLeaves;
        lock (source.leaves)
            sourceLeaves = source.leaves.ToArray();

        foreach (var (key, blob) in sourceLeaves)
        {
            lock (target.leaves)
            {
                if (target.leaves.ContainsKey(key))
                    continue;
            }

            var copy = ChildBlobs.Copy(source.owner, blob, target.owner, null, blob.UncompressedLength);
            lock (target.leaves)
                target.leaves[key] = copy;
        }

        KeyValuePair<string, TreeDictionary>[] sourceNodes;
        lock (source.subNodes)
            sourceNodes = source.subNodes.ToArray();

        foreach (var (key, node) in sourceNodes)
            CopyContents(node, target.GetOrCreateSubNode(key));
    }

    internal void Collect(List<Blob> blobs)
    {
        lock (leaves)
            blobs.AddRange(leaves.Values);

        TreeDictionary[] nodes;
        lock (subNodes)
            nodes = subNodes.Values.ToArray();
        foreach (var node in nodes)
            node.Collect(blobs);
    }
}
