/*
 * A list of Type objects whose generic helpers accept only subtypes of TBaseType.
 */
using System;
using System.Collections.Generic;

namespace ABPConnector.Interfaces;

public interface ITypeList<in TBaseType> : IList<Type>
{
    void Add<T>() where T : TBaseType;

    bool Contains<T>() where T : TBaseType;

    void Remove<T>() where T : TBaseType;
}
