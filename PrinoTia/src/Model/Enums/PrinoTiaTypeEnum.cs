/*
 * Lists three kinds, each pinned to an explicit number starting at Default zero.
 */
namespace PrinoTia.Model.Enums;

public enum PrinoTiaTypeEnum
{
    Default = 0,
    License = 1,
    MelvaLio = 2
}
