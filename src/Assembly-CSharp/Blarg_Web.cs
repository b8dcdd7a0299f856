/*
 * Declares an empty class with no members, fields or behaviour.
 */
using TorvaTia;

class Blarg_Web
{
}
