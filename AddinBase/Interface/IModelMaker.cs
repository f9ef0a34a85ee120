/*
 * Declares how host objects of four generic types become AddinBase.Model wrappers, how parts and
 * assemblies are saved to named files, and how to release resources.
 */
using AddinBase.Model;
using System;

namespace AddinBase.Interface
{
    public interface IModelMaker<TPart, TOccurrence, TMate,TAssembly> : IDisposable
    {
        Part<TPart> GetPart(TPart part);
        Occurrence<TOccurrence> GetOccurrence(TOccurrence occurrence,int partIndex);
        Mate<TMate> GetMate(TMate constraint);
        bool SavePart(TPart part, string fileName);

        /// <summary>
        /// parentAssemblyId names the assembly that contains this sub-assembly.
        /// </summary>
        SubAssembly<TAssembly> GetAssembly(TAssembly assembly,string parentAssemblyId);
        bool SaveAssembly(TAssembly assembly, string fileName);

        string TranslateMateType(string addinMateType);

    }
}
