/*
 * Simulates a sample of trees for one stand and turns it into a volume estimate, with the methods
 * passing data through shared static fields. Piersnice derives a stand diameter d100 from species
 * bounds and stand density. It then builds a two-sided class distribution from the left and right
 * spreads of OdlOdp to find the mode Dom. Rozklad draws clipped normal deviates around Dom to fill
 * the per-tree diameter, height and species arrays, using the height curve from Kwys and the
 * height noise from OdWys. Miazszosc sums those trees' volumes and scales them by the sampling
 * fraction aa into Vq, so data flows from Piersnice to Rozklad to Miazszosc, with erf, PKNorm and
 * Dyst giving normal probabilities and fVq and Ok standing alone.
 */
using System;

namespace modele
{
    /// <summary>
    /// Every field is static, so all calls share one set of stand and tree state; Piersnice,
    /// OdlOdp, Kwys, OdWys, Rozklad and Miazszosc report their results through fields rather than
    /// return values.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Length of the per-tree arrays; tree loops start at index 1, so at most max − 1 = 1000
        /// trees fit.
        /// </summary>
        private static readonly int max = 1001;
        private static readonly double[] tab1=  new double[max];
        private static readonly String[] tab2=  new String[max];
        private static readonly double[] tab3=  new double[30];
        private static readonly String[] tab4=  new String[30];
        private static readonly int[] tab5=  new int[30];
        private static readonly int[] tab6 = new int[max];
        /// <summary>
        /// d and h hold per-tree diameter and height written by Rozklad at the running index k and
        /// read by Miazszosc for indices 1 to nn.
        /// </summary>
        private static readonly double[] d = new double[max];
        private static readonly double[] h = new double[max];
        /// <summary>
        /// Per-pass scratch value in Rozklad, indexed by the pass counter rather than k, so each
        /// pass overwrites the one before.
        /// </summary>
        private static readonly double[] z = new double[max];
        private static readonly double[] ddd = new double[max];
        private static readonly double[] hhh = new double[max];
        /// <summary>
        /// ga and ww hold each simulated tree's species code and age at the same index k as d and
        /// h.
        /// </summary>
        private static readonly String[] ga  = new String[max];
        private static readonly int[] wa = new int[max];
        private static readonly int[] ww = new int[max];
        private static readonly double[] ww1 = new double[30];
        private static readonly double[] DDg = new double[30];
        private static readonly double[] HHg = new double[30];
        private static readonly double[] zg = new double[30];
        private static readonly double[] Bo = new double[30];
        private static readonly double[] gg1 = new double[30];
        private static readonly String[] gk1 = new String[30];
        private static readonly int[] nd1 = new int[30];
        private static readonly int[] nh1 = new int[30];
        private static readonly int[] www13 = new int[30];
        private static readonly int[] wk1 = new int[30];
        
        private static double Mia, pv11, v21, v61, v12, v22, v62, u11, u21, u61, u12, u22, u62, u13, zv, Suche, wsp;
        private static String AX, AZ1, AZZ, DXX, na, nc, ncc, nz, nzz, te, sie, c7, drz1, drz2, po, cc1, cc2, cc3, cc4, cc5;
        /// <summary>
        /// gat is the species code that Kwys, OdWys and Rozklad read; Miazszosc overwrites it while
        /// walking the trees.
        /// </summary>
        private static String kp, tn, sp, gos, Zw, gat, gtg, kl, poch, kdd, kod;
        /// <summary>
        /// wi is the shared age that Rozklad raises to at least 4 and copies into ww.
        /// </summary>
        private static int i, j, w, wi, wiek, w13, w1;
        /// <summary>
        /// nlp is the tree total that Piersnice splits into nl trees left of the mode and np trees
        /// right of it.
        /// </summary>
        private static int nd, nt, nl, nlp;
        /// <summary>
        /// Number of groups drawn in each of Rozklad's three stages; each group adds the same
        /// number of trees.
        /// </summary>
        private static int ng1, ng2, ng6;
        private static int o1, o2, znak1, znak2, r1, r2;
        private static int vt, rr, rrr, rs, rk;
        private static int nn;
        /// <summary>
        /// N1 is the tree count that aa samples: Rozklad draws round(aa·N1) trees per group, and
        /// Miazszosc divides by aa to scale back up.
        /// </summary>
        private static int del, ijk, rr1, rr2, ile, Wm, Wr, k1, p1, okres, okr, ok, dw13, nll, delta, N1;
        private static int ii, jj, ij, pq, pp, fff;
        private static int f;
        /// <summary>
        /// aa is the sampling fraction set by Rozklad, d100 the stand diameter set by Piersnice,
        /// and B the capped height ratio Rozklad leaves behind.
        /// </summary>
        private static double aa, bb, Dg, Hl, d100, h100, Bon, B;
        private static double zag, x, hdd, d1, d2, G1, Vq, DD, c1, c2, ppq, bbb, Pt, Ptt;
        private static double ll, sw, gam, ome, ws1, ws2, hp, dp, c3, c4, n6h, c100;
        private static double dp2, hdp, gp1, VVq, V1;
        private static double U1, U2, U3, Zi, wii, V2, Vp, Vk, Zage, pier, wys;
        private static double bonita, Zages, ap;
        private static int wy;
        private static int r;
        /// <summary>
        /// Left and right spreads set by OdlOdp and capped at 4 and 5; every later step scales
        /// deviates by them.
        /// </summary>
        private static double Odl, Odp;
        private static int kkk, np1, np, rnn, kt, ktt, n, ng, boni, Ntd;
        /// <summary>
        /// k is Rozklad's running tree index, reset to 0 at the start of each call.
        /// </summary>
        private static int Ntg, nlg, k, kk, u, yy, q, jjj, okre, qq, qr, rq, HX, de, nu, nnl, li;
        private static int kkkk, kkkkk;
        /// <summary>
        /// Dom is the mode from Piersnice, be and al the height-curve coefficients from Kwys, ohd
        /// the height noise from OdWys, and Hg the stand height Rozklad reads.
        /// </summary>
        private static double Dom, be, al, ohd, Hg;
        private static double sqr(double po)
        {
            return po * po;
        }
        /// <summary>
        /// Integer overload; in an unchecked context the product wraps silently once |po| exceeds
        /// 46340.
        /// </summary>
        private static int sqr(int po)
        {
            return po * po;
        }

        /// <summary>
        /// Sets d100 and Dom for species gt. A raw diameter is placed between species bounds by
        /// density, converted through model_mts, and then a discrete two-sided distribution of up
        /// to 100 trees gives the mode whose quadratic mean equals d100.
        /// </summary>
        private static void Piersnice(String gt, int wi, double Bi)
        {
            double maxCount, lowBound, highBound, sum, sumSq, total, width, share, xLow, xHigh, diameter, density;
            int cls, breastHeightAge;
            double[] edges = new double[101];
            double[] centres = new double[101];
            double[] freq = new double[101];
            // Density comes from the shared zag and is clamped to 0.5..1.0, so the square root
            // used below stays between about 0.707 and 1.
            density = zag;
            if (density > 1.0)
            {
                density = 1.0;
            }
            if (density < 0.5)
            {
                density = 0.5;
            }
            // Default bounds for codes not listed below; for example, Bi = 25 gives lowBound −15.9
            // + 9.2·5 = 30.1 and highBound 10 + 37.5 = 47.5.
            lowBound = -15.9 + 9.2 * Math.Sqrt(Bi);
            highBound = 10.0 + 1.5 * Bi;
            // Codes must match exactly; any other code keeps the default bounds.
            String species = gt;
            if (species == "SW" || species == "ŚW")
            {
                lowBound = -2.0 + 7.5 * Math.Sqrt(Bi);
                highBound = 22.0 + Bi;
            }
            else if (species == "JD")
            {
                lowBound = 2.8 * Math.Pow(Bi, 0.8);
                highBound = 11.0 * Math.Sqrt(Bi);
            }
            else if (species == "BK" || species == "JW")
            {
                lowBound = 6.7 * Math.Sqrt(Bi);
                highBound = 11.0 * Math.Sqrt(Bi);
            }
            else if (species == "BRZ" || species == "BRZ.O")
            {
                lowBound = 12.0 + 0.8 * Bi;
                highBound = 18.0 + 0.8 * Bi;
            }
            else if (species == "OL" || species == "OL.S" || species == "OL.Z" || species == "OS")
            {
                lowBound = 14.0 + 0.9 * Bi;
                highBound = 16.0 + 1.2 * Bi;
            }
            else if (species == "SO" || species == "SO.B" || species == "SO.C" || species == "SO.S" || species == "SO.WE" || species == "SO.K" || species == "SO.L")
            {
                lowBound = 9.5 * Math.Sqrt(Bi) - 14.0;
                highBound = 12.0 + 1.4 * Bi;
            }
            else if (species == "MD")
            {
                lowBound = 8.0 + Bi;
                highBound = 17.0 + 1.1 * Bi;
            }
            else if (species == "DG")
            {
                lowBound = -16.0 + (1.708 - 0.0055 * Bi) * Bi;
                // For DG the upper bound is derived from the lower one, so it must follow it.
                highBound = 1.5 * lowBound;
            }
            // Denser stands move the diameter toward lowBound: density 1 gives lowBound, and 0.5
            // gives about 29% of the way up. With bounds 30.1 and 47.5 and density 0.64, the
            // result is 30.1 + 17.4·(1 − 0.8) = 33.58.
            diameter = lowBound + (highBound - lowBound) * (1.0 - Math.Sqrt(density));
            breastHeightAge = model_mts.GetBreastHeightAge(gt, wi, Bi);
            d100 = diameter * model_mts.GetDiameterRatio(gt, breastHeightAge);
            share = 1.0;
            // Odl and Odp are shared fields, so they are recomputed for this d100 before the split
            // uses them.
            OdlOdp(gt, d100);
            // Splits the trees in proportion to the spreads: nlp = 100, Odl = 1 and Odp = 3 give
            // nl = 25 and np = 75.
            sum = nlp * Odl / (Odl + Odp);
            nl = (int)Math.Round(sum);
            np = nlp - nl;
            sum = nl / nlp;
            // sum and sumSq accumulate class centres and squared centres weighted by tree counts;
            // total counts the trees placed.
            sum = 0.0;
            sumSq = 0.0;
            total = 0.0;
            // share is 1.0, so the distribution holds at most 100 trees, and never more than nlp.
            maxCount = Math.Round(100.0 * share);
            if (maxCount > nlp)
            {
                maxCount = nlp;
            }
            // Wide distributions get 1-unit classes and narrow ones half-unit classes; Odl = 1 and
            // Odp = 3 give 12, so the width is 0.5.
            if (3.0 * (Odl + Odp) > 23.0)
            {
                width = 1.0;
            }
            else
            {
                width = 0.5;
            }
            // Edges are offsets from the mode, starting just past three right spreads and stepping
            // down; Odp = 3 gives a first edge of (int)9 + 1 = 10, so class 1 is the far right
            // tail.
            cls = 1;
            edges[cls] = (int)(3.0 * Odp) + 1;
            xHigh = edges[cls] / Odp;

            // Right-tail classes take the standard normal mass between the edges scaled by Odp,
            // times 2·np, because np trees fill only one half of a normal. The loop stops before
            // an edge would reach zero or once maxCount trees are placed.
            while ((edges[cls] - width > 0.0) && (total < maxCount))
            {
                edges[cls + 1] = edges[cls] - width;
                xLow = edges[cls + 1] / Odp;
                centres[cls] = edges[cls] - width / 2.0;
                freq[cls] = Math.Round(PKNorm(xLow, xHigh) * np * 2.0);
                total += freq[cls];
                sum += centres[cls] * freq[cls];
                sumSq += centres[cls] * centres[cls] * freq[cls];
                xHigh = xLow;
                cls++;
            }
            // The class that straddles the mode adds the left half-mass for nl trees and the right
            // half-mass for np trees.
            if (total < maxCount)
            {
                edges[cls + 1] = edges[cls] - width;
                xLow = edges[cls + 1] / Odp;
                centres[cls] = edges[cls] - width / 2.0;
                freq[cls] = Math.Round(2.0 * (PKNorm(xLow, 0.0) * nl + PKNorm(0.0, xHigh) * np));
                total += freq[cls];
                sum += centres[cls] * freq[cls];
                sumSq += centres[cls] * centres[cls] * freq[cls];
                xHigh = xLow;
                cls++;
            }
            // Left-side classes are scaled by Odl and continue until maxCount is reached or the
            // last class rounds to zero trees.
            while ((total < maxCount) && (freq[cls - 1] > 0.0))
            {
                edges[cls + 1] = edges[cls] - width;
                xLow = edges[cls + 1] / Odl;
                centres[cls] = edges[cls] - width / 2.0;
                freq[cls] = Math.Round(PKNorm(xLow, xHigh) * nl * 2.0);
                total += freq[cls];
                sum += centres[cls] * freq[cls];
                sumSq += centres[cls] * centres[cls] * freq[cls];
                xHigh = xLow;
                cls++;
            }
            // The loops leave cls one past the last filled class; stepping back makes it index
            // that class.
            cls--;
            // Rounding can overshoot maxCount; the excess is taken off the last class so the
            // moments describe exactly maxCount trees.
            if (total > maxCount)
            {
                sum -= (total - maxCount) * centres[cls];
                sumSq -= (total - maxCount) * centres[cls] * centres[cls];
                total = maxCount;
            }
            // Stops a division by zero when every class rounded to zero trees.
            if (total < 1.0)
            {
                total = 1.0;
            }
            sum /= total;
            sumSq /= total;
            // Solves mean of (Dom + c)² = d100², that is Dom² + 2·Dom·mean + meanSq = d100², for
            // its positive root, so the offsets shifted by Dom have quadratic mean d100. If the
            // variance exceeds d100², the root's argument is negative and Dom becomes NaN.
            Dom = Math.Sqrt(sum * sum - sumSq + d100 * d100) - sum;
        }

        /// <summary>
        /// Sets Odl and Odp from diameter Dx with saturating curves (Dx/(a + b·Dx))², with small
        /// offsets for some species. For example, the default curves at Dx = 20 give 2.44 and 3.19.
        /// </summary>
        private static void OdlOdp(String gt, double Dx)
        {
            Odl = sqr(Dx / (9.5 + 0.165 * Dx));
            Odp = sqr(Dx / (7.2 + 0.2 * Dx));
            // Exact code match; unlisted codes keep the default curves.
            String species = gt;
            if (species == "BK" || species == "BKK" || species == "JW")
            {
                Odl = sqr(Dx / (17.0 + 0.165 * Dx)) + 0.5;
                Odp = sqr(Dx / (10.0 + 0.23 * Dx)) + 0.5;
            }
            else if (species == "BRZ" || species == "BRZO")
            {
                Odl = sqr(Dx / (12.0 + 0.26 * Dx));
                Odp = sqr(Dx / (12.0 + 0.16 * Dx));
            }
            else if (species == "OL" || species == "OLSZ" || species == "OLS")
            {
                Odl = sqr(Dx / (13.0 + 0.23 * Dx)) + 0.3;
                Odp = sqr(Dx / (12.0 + 0.22 * Dx)) + 0.5;
            }
            else if (species == "DG")
            {
                Odl = sqr(Dx / (6.0 + 0.2 * Dx));
                Odp = sqr(Dx / (13.0 + 0.35 * Dx));
            }
            else if (species == "JD")
            {
                Odl = sqr(Dx / (23.0 + 0.22 * (Math.Pow(Dx, 0.6)))) + 0.6;
                Odp = sqr(Dx / (15.0 + 0.2 * (Math.Pow(Dx, 0.9)))) + 1.2;
            }
            else if (species == "SO" || species == "SOS" || species == "SOC" || species == "SOW" || species == "LB")
            {
                Odl = sqr(Dx / (13.0 + 0.26 * Dx)) + 0.2;
                Odp = sqr(Dx / (8.0 + 0.28 * Dx)) + 0.8;
            }
            else if (species == "SW" || species == "ŚW")
            {
                Odl = sqr(Dx / (15.67 + 0.17 * Dx));
                Odp = sqr(Dx / (7.26 + 0.29 * Dx));
            }
            else if (species == "MD")
            {
                Odl = sqr(Dx / (16.0 + 0.18 * Dx)) + 0.3;
                Odp = sqr(Dx / (12.0 + 0.22 * Dx)) + 0.5;
            }
            // Caps the spreads: at Dx = 30 the defaults would be 4.31 and 5.17, so they become 4.0
            // and 5.0.
            if (Odl > 4.0)
            {
                Odl = 4.0;
            }
            if (Odp > 5.0)
            {
                Odp = 5.0;
            }
        }

        /// <summary>
        /// Standard normal probability between x1 and x2, built from erf, which returns 2Φ(x) − 1
        /// for x ≥ 0. Each branch calls erf only with non-negative arguments, using symmetry for
        /// negative bounds.
        /// </summary>
        private static double PKNorm(double x1, double x2)
        {
            double result;
            if ((x1 >= 0.0) && (x2 >= 0.0))
            {
                if (x1 <= x2)
                {
                    result = (erf(x2) - erf(x1)) / 2.0;
                }
                else
                {
                    result = (erf(x2) - erf(x1)) / 2.0;
                }
            }
            else if ((x1 <= 0.0) && (x2 <= 0.0))
            {
                // Both bounds at or below zero: reflected to the positive side, where the larger
                // magnitude gives the larger erf value.
                if (x1 < x2)
                {
                    result = (erf(-x1) - erf(-x2)) / 2.0;
                }
                else
                {
                    result = (erf(-x2) - erf(-x1)) / 2.0;
                }
            }
            else
            {
                // The interval spans zero, so the masses from |x1| down to 0 and from 0 up to |x2|
                // are added.
                result = (erf(Math.Abs(x1)) + erf(Math.Abs(x2))) / 2.0;
            }
            return result;
        }

        /// <summary>
        /// Returns erf(x/√2), which is 2Φ(x) − 1 for the standard normal Φ; callers pass only
        /// non-negative x, and inputs above 13 return exactly 1.
        /// </summary>
        private static double erf(double x)
        {
            double negSq, expSq, result;
            if (x > 13.0)
            {
                result = 1.0;
            }
            else
            {
                x /= Math.Sqrt(2.0);
                // Above 1.1 (after scaling) a continued fraction for the complementary function is
                // used; below it, a power series.
                if (x > 1.1)
                {
                    // Evaluates from the inside out x + 0.5/(x + 1/(x + 1.5/(x + 2/(x + 2.5/(x +
                    // 3/(x + (x+1)/x)))))), a truncated continued fraction whose reciprocal times
                    // e^(−x²)/√π gives the complementary function.
                    result = x + 1.0;
                    result /= x;
                    result += x;
                    result = 3.0 / result;
                    result += x;
                    result = 2.5 / result;
                    result += x;
                    result = 2.0 / result;
                    result += x;
                    result = 1.5 / result;
                    result += x;
                    result = 1.0 / result;
                    result += x;
                    result = 0.5 / result;
                    result += x;
                    expSq = Math.Exp(x * x);
                    result *= expSq;
                    // 1.77245385 is √π.
                    result *= 1.77245385;
                    result = 1.0 / result;
                    result = 1.0 - result;
                }
                else
                {
                    // Horner form of 1 − x²/3 + x⁴/10 − x⁶/42 + x⁸/216 − x¹⁰/1320 + …, which is
                    // then multiplied by 2x/√π; x = 0 gives 0.
                    negSq = -x * x;
                    result = negSq / 90.0;
                    result += 1.0 / 11.0;
                    result *= negSq;
                    result = result / 5.0 + 1.0 / 9.0;
                    result = result * negSq / 4.0;
                    result += 1.0 / 7.0;
                    result = result * negSq / 3.0;
                    result += 0.2;
                    result = result * negSq / 2.0;
                    result += 1.0 / 3.0;
                    result = result * negSq + 1.0;
                    result = result * x * 2.0;
                    result /= 1.77245385;
                }
            }
            return result;
        }

        /// <summary>
        /// Standard normal cumulative probability Φ(x); negative x uses symmetry so erf gets a
        /// non-negative argument. For example, x = 0 gives (1 − 0)/2 = 0.5.
        /// </summary>
        private static double Dyst(double x)
        {
            double result;
            if (x > 0.0)
            {
                result = (1.0 + erf(x)) / 2.0;
            }
            else
            {
                result = (1.0 - erf(-x)) / 2.0;
            }
            return result;
        }

        /// <summary>
        /// Sets be and al for the species in the shared gat (Dx and Hx are parameters, the species
        /// is not), so that h = (d/(al + be·d))² + 1.3 passes through the point (Dx, Hx); Rozklad
        /// draws heights from this curve.
        /// </summary>
        private static void Kwys(double Dx, double Hx)
        {
            be = 0.7445 * Math.Pow(Hx, -0.4531);
            String species = gat;
            if (species == "ŚW" || species == "SW")
            {
                be = 0.3341 * Math.Pow(Hx, -0.2344);
            }
            else if (species == "JD")
            {
                be = 0.2566 * Math.Pow(Hx, -0.142);
            }
            else if (species == "DD" || species == "DBC" || species == "AK")
            {
                be = 0.7895 * Math.Pow(Hx, -0.4696);
            }
            else if (species == "BK" || species == "BKK" || species == "JW" || species == "JS" || species == "KL")
            {
                be = 0.6582 * Math.Pow(Hx, -0.4197);
            }
            else if (species == "GB" || species == "GBM" || species == "WZ" || species == "JRZ" || species == "WB" || species == "IWA" || species == "CZR")
            {
                be = 0.8992 * Math.Pow(Hx, -0.53);
            }
            else if (species == "LP" || species == "GL")
            {
                be = 0.214 * Math.Pow(Hx, -0.0905);
            }
            else if (species == "DG")
            {
                be = 0.2822 * Math.Pow(Hx, -0.1979);
            }
            else if (species == "BRZ" || species == "BRZO")
            {
                be = 0.364043 - 0.0375941 * Math.Sqrt(Hx);
            }
            else if (species == "OL" || species == "OLSZ" || species == "OLS")
            {
                be = 0.7399 * Math.Pow(Hx, -0.4328);
            }
            else if (species == "MD")
            {
                be = 0.6162 * Math.Pow(Hx, -0.4046);
            }
            // The clamp comes after be is computed, so be uses the raw Hx; it keeps Hx − 1.3 at
            // least 0.1 for the square root.
            if (Hx < 1.4)
            {
                Hx = 1.4;
            }
            // Chosen so that al + be·Dx = Dx/√(Hx − 1.3). With the default species, Hx = 25 and Dx
            // = 30, be ≈ 0.1732 and al ≈ 0.966, and the curve gives (30/6.162)² + 1.3 ≈ 25 at d =
            // 30.
            al = Dx / Math.Sqrt(Hx - 1.3) - be * Dx;
        }

        /// <summary>
        /// Sets ohd, the scale Rozklad multiplies by each tree's deviate to perturb its height. It
        /// depends on Hx, except that JD uses Dx, and on the species in gat; the default at Hx = 25
        /// is about 1.11.
        /// </summary>
        private static void OdWys(double Dx, double Hx)
        {
            ohd = 0.0707 * Math.Pow(Hx, 0.8556);
            String species = gat;
            if (species == "BK" || species == "BKK" || species == "JW")
            {
                ohd = 0.2842 * Math.Pow(Hx, 0.5507);
            }
            else if (species == "ŚW" || species == "SW" || species == "DG")
            {
                ohd = 0.4842 + 0.0379 * Hx;
            }
            else if (species == "JD")
            {
                ohd = 0.2613 * Math.Pow(Dx, 0.4476);
            }
            else if (species == "DB")
            {
                ohd = 0.12 * Math.Pow(Hx, 0.7513);
            }
            else if (species == "OL" || species == "LP" || species == "OL.Z" || species == "OL.S")
            {
                ohd = 0.1566 * Math.Pow(Hx, 0.6327);
            }
            else if (species == "BRZ" || species == "BRZ.O")
            {
                ohd = sqr(0.674 + 0.032121 * Hx);
            }
            else if (species == "MD")
            {
                ohd = 0.1171 * Math.Pow(Hx, 0.7903);
            }
            else if (species == "GB" || species == "GBM" || species == "WB")
            {
                ohd = 0.0985 * Math.Pow(Hx, 0.9026);
            }
            // Caps the height noise, so a deviate of ±3 moves a height by at most 6.
            if (ohd > 2.0)
            {
                ohd = 2.0;
            }
        }

        /// <summary>
        /// Tests the lowest bit; in two's complement this also reports negative odd values as odd
        /// (−3 &amp; 1 == 1).
        /// </summary>
        public static bool IsOdd(int intValue)
        {
            return ((intValue & 1) == 1);
        }

        /// <summary>
        /// Appends simulated trees to d, h, ga and ww at the running index k, starting from 1. ng1,
        /// then ng2, then ng6 groups each add count = round(aa·N1) trees around Dom, using gat, wi,
        /// d100 and Hg from the shared fields, so k ends at count·(ng1 + ng2 + ng6).
        /// </summary>
        private static void Rozklad()
        {
            int group, leftCount, count;
            double normal, rand1, rand2;
            // A new Random with no fixed seed is made on every call, so repeated calls give
            // different trees.
            Random rng = new Random();
            r1 = 0;
            r2 = 0;
            k = 0;
            leftCount = 0;
            int g, t, g2, t2, g6, t6;
            for (g = 1; g <= ng1; g++)
            {
                // Raises the shared age to at least 4; the change persists after the call.
                if (wi < 4)
                {
                    wi = 4;
                }
                ga[g] = gat;
                ww[g] = wi;
                // The sampling fraction is wi/2000 clamped to 0.005..0.05 and is set only on the
                // first group; for example, wi = 60 gives 0.03.
                if (g == 1)
                {
                    aa = wi / 2000.0;
                    if (aa < 0.005)
                    {
                        aa = 0.005;
                    }
                    if (aa > 0.05)
                    {
                        aa = 0.05;
                    }
                }
                // B is Hg over model_mts's age-height ratio, capped by species group; it stays in
                // the shared field.
                B = Hg / model_mts.GetAgeHeightRatio(gat, wi);
                group = 6;
                // Matching is exact, including the trailing spaces in the codes, and any unmatched
                // code falls into group 6 with a cap of 20.
                String species = gat;
                if (species == "DG  ")
                {
                    group = 5;
                }
                else if (species == "JD  " || species == "MD  ")
                {
                    group = 4;
                }
                else if (species == "SW  ")
                {
                    group = 3;
                }
                else if (species == "SO  " || species == "SOC " || species == "SOW " || species == "SOB " || species == "SOS " || species == "DB  " || species == "DBB " || species == "DBS " || species == "DBD " || species == "DBC " || species == "BK  " || species == "JS  " || species == "JW  " || species == "KL  " || species == "ORZ " || species == "BST ")
                {
                    group = 2;
                }
                else if (species == "OL  " || species == "BRZ" || species == "BRZO" || species == "OLSZ" || species == "OLS" || species == "LP" || species == "GB  " || species == "WB  " || species == "WZ  " || species == "AK  " || species == "ROB " || species == "KSZ ")
                {
                    group = 1;
                }
                if ((group == 1) && (B > 28.0))
                {
                    B = 28.0;
                }
                if ((group == 2) && (B > 32.0))
                {
                    B = 32.0;
                }
                if ((group == 3) && (B > 38.0))
                {
                    B = 38.0;
                }
                if ((group == 4) && (B > 40.0))
                {
                    B = 40.0;
                }
                if ((group == 5) && (B > 45.0))
                {
                    B = 45.0;
                }
                if ((group == 6) && (B > 20.0))
                {
                    B = 20.0;
                }
                // Spreads, height curve and height noise are refreshed from d100 and Hg before any
                // tree is drawn.
                OdlOdp(gat, d100);
                Kwys(d100, Hg);
                OdWys(d100, Hg);
                // Trees per group, at least 1; aa = 0.03 and N1 = 500 give 15.
                count = (int)Math.Round(aa * N1);
                if (count < 1)
                {
                    count = 1;
                }
                // Share of trees placed left of the mode, at least 1; 15 trees with Odl = 2 and
                // Odp = 3 give round(6.0) = 6.
                leftCount = (int)Math.Round((count * Odl) / (Odl + Odp));
                if (leftCount < 1)
                {
                    leftCount = 1;
                }
                rand1 = (rng.Next(65536) + 1) / 65536.0;
                rand2 = rng.Next(65536) / 65536.0;
                for (t = 1; t <= count; t++)
                {
                    k++;
                    // rand1 lies in [1/65536, 1], so Log(rand1) is finite; rand2 lies in [0, 1).
                    rand1 = (rng.Next(65536) + 1) / 65536.0;
                    rand2 = rng.Next(65536) / 65536.0;
                    // The Box–Muller transform turns the pair into a standard normal deviate; odd
                    // trees take the cosine form and even trees the sine form.
                    if (IsOdd(t))
                    {
                        normal = Math.Sqrt(-2.0 * Math.Log(rand1)) * Math.Cos(2 * Math.PI * rand2);
                    }
                    else
                    {
                        normal = Math.Sqrt(-2.0 * Math.Log(rand1)) * Math.Sin(2 * Math.PI * rand2);
                    }
                    // Clipping keeps every tree within three spreads of Dom and its height within
                    // 3·ohd of the curve.
                    if (normal > 3.0)
                    {
                        normal = 3.0;
                    }
                    if (normal < -3.0)
                    {
                        normal = -3.0;
                    }
                    // The first leftCount trees fall below Dom and the rest above it, each using
                    // only the deviate's magnitude times the matching spread, which reproduces the
                    // two-sided shape Piersnice used.
                    if (t <= leftCount)
                    {
                        z[t] = Dom - Math.Abs(normal) * Odl;
                    }
                    else
                    {
                        z[t] = Dom + Math.Abs(normal) * Odp;
                    }
                    // Diameters are floored at 1 so the height curve and volume equations get a
                    // positive value.
                    if (z[t] < 1.0)
                    {
                        d[k] = 1.0;
                    }
                    else
                    {
                        d[k] = z[t];
                    }
                    // Height comes from the Kwys curve at this diameter plus the same signed
                    // deviate times ohd, and is floored at 2.
                    h[k] = sqr(d[k] / (al + be * d[k])) + 1.3 + ohd * normal;
                    if (h[k] < 2.0)
                    {
                        h[k] = 2.0;
                    }
                    ga[k] = gat;
                    ww[k] = wi;
                }
            }
            // Extra ng2 groups repeat the same draw and append their trees after those already at
            // k.
            if (ng2 > 0)
            {
                for (g2 = 1; g2 <= ng2; g2++)
                {
                    B = Hg / model_mts.GetAgeHeightRatio(gat, wi);
                    group = 6;
                    String species = gat;
                    if (species == "DG  ")
                    {
                        group = 5;
                    }
                    else if (species == "JD  " || species == "MD  ")
                    {
                        group = 4;
                    }
                    else if (species == "SW  ")
                    {
                        group = 3;
                    }
                    else if (species == "SO  " || species == "SOC " || species == "SOW " || species == "SOB " || species == "SOS " || species == "DB  " || species == "DBB " || species == "DBS " || species == "DBD " || species == "DBC " || species == "BK  " || species == "JS  " || species == "JW  " || species == "KL  " || species == "ORZ " || species == "BST ")
                    {
                        group = 2;
                    }
                    else if (species == "OL  " || species == "BRZ " || species == "BRZO" || species == "OLSZ" || species == "OLS " || species == "LP  " || species == "GB  " || species == "WB  " || species == "WZ  " || species == "AK  " || species == "ROB " || species == "KSZ ")
                    {
                        group = 1;
                    }
                    if ((group == 1) && (B > 28.0))
                    {
                        B = 28.0;
                    }
                    if ((group == 2) && (B > 32.0))
                    {
                        B = 32.0;
                    }
                    if ((group == 3) && (B > 38.0))
                    {
                        B = 38.0;
                    }
                    if ((group == 4) && (B > 40.0))
                    {
                        B = 40.0;
                    }
                    if ((group == 5) && (B > 45.0))
                    {
                        B = 45.0;
                    }
                    if ((group == 6) && (B > 20.0))
                    {
                        B = 20.0;
                    }
                    OdlOdp(gat, d100);
                    Kwys(d100, Hg);
                    OdWys(d100, Hg);
                    count = (int)Math.Round(aa * N1);
                    if (count < 1)
                    {
                        count = 1;
                    }
                    rand1 = (rng.Next(65536) + 1) / 65536.0;
                    rand2 = rng.Next(65536) / 65536.0;
                    for (t2 = 1; t2 <= count; t2++)
                    {
                        k++;
                        rand1 = (rng.Next(65536) + 1) / 65536.0;
                        rand2 = rng.Next(65536) / 65536.0;
                        if (IsOdd(t2))
                        {
                            normal = Math.Sqrt(-2.0 * Math.Log(rand1)) * Math.Cos(2 * Math.PI * rand2);
                        }
                        else
                        {
                            normal = Math.Sqrt(-2.0 * Math.Log(rand1)) * Math.Sin(2 * Math.PI * rand2);
                        }
                        if (normal > 3.0)
                        {
                            normal = 3.0;
                        }
                        if (normal < -3.0)
                        {
                            normal = -3.0;
                        }
                        if (t2 <= leftCount)
                        {
                            z[t2] = Dom - Math.Abs(normal) * Odl;
                        }
                        else
                        {
                            z[t2] = Dom + Math.Abs(normal) * Odp;
                        }
                        if (z[t2] < 1.0)
                        {
                            d[k] = 1.0;
                        }
                        else
                        {
                            d[k] = z[t2];
                        }
                        h[k] = sqr(d[k] / (al + be * d[k])) + 1.3 + ohd * normal;
                        if (h[k] < 2.0)
                        {
                            h[k] = 2.0;
                        }
                        ga[k] = gat;
                        ww[k] = wi;
                    }
                }
            }
            // ng records how many groups the first two stages drew; ng2 is then cleared, so a
            // later call draws no ng2 groups unless it is set again.
            ng = ng1;
            if (ng2 > 0)
            {
                ng = ng1 + ng2;
            }
            ng2 = 0;
            // ng6 groups follow the same procedure and append their trees at k.
            if (ng6 > 0)
            {
                for (g6 = 1; g6 <= ng6; g6++)
                {
                    B = Hg / model_mts.GetAgeHeightRatio(gat, wi);
                    group = 6;
                    if (gat == "DG  ")
                    {
                        group = 5;
                    }
                    else if (gat == "JD  " || gat == "MD  ")
                    {
                        group = 4;
                    }
                    else if (gat == "SW  ")
                    {
                        group = 3;
                    }
                    else if (gat == "SO  " || gat == "SOC " || gat == "SOW " || gat == "SOB " || gat == "SOS " || gat == "DB  " || gat == "DBB " || gat == "DBS " || gat == "DBD " || gat == "DBC " || gat == "BK  " || gat == "JS  " || gat == "JW  " || gat == "KL  " || gat == "ORZ " || gat == "BST ")
                    {
                        group = 2;
                    }
                    else if (gat == "OL  " || gat == "BRZ " || gat == "BRZO" || gat == "OLSZ" || gat == "OLS " || gat == "LP  " || gat == "GB  " || gat == "WB  " || gat == "WZ  " || gat == "AK  " || gat == "ROB " || gat == "KSZ ")
                    {
                        group = 1;
                    }
                    if ((group == 1) && (B > 28.0))
                    {
                        B = 28.0;
                    }
                    if ((group == 2) && (B > 32.0))
                    {
                        B = 32.0;
                    }
                    if ((group == 3) && (B > 38.0))
                    {
                        B = 38.0;
                    }
                    if ((group == 4) && (B > 40.0))
                    {
                        B = 40.0;
                    }
                    if ((group == 5) && (B > 45.0))
                    {
                        B = 45.0;
                    }
                    if ((group == 6) && (B > 20.0))
                    {
                        B = 20.0;
                    }
                    OdlOdp(gat, d100);
                    Kwys(d100, Hg);
                    OdWys(d100, Hg);
                    count = (int)Math.Round(aa * N1);
                    if (count < 1)
                    {
                        count = 1;
                    }
                    leftCount = (int)Math.Round((count * Odl) / (Odl + Odp));
                    if (leftCount < 1)
                    {
                        leftCount = 1;
                    }
                    rand1 = (rng.Next(65536) + 1) / 65536.0;
                    rand2 = rng.Next(65536) / 65536.0;
                    for (t6 = 1; t6 <= count; t6++)
                    {
                        k++;
                        rand1 = (rng.Next(65536) + 1) / 65536.0;
                        rand2 = rng.Next(65536) / 65536.0;
                        if (IsOdd(t6))
                        {
                            normal = Math.Sqrt(-2.0 * Math.Log(rand1)) * Math.Cos(2 * Math.PI * rand2);
                        }
                        else
                        {
                            normal = Math.Sqrt(-2.0 * Math.Log(rand1)) * Math.Sin(2 * Math.PI * rand2);
                        }
                        if (normal > 3.0)
                        {
                            normal = 3.0;
                        }
                        if (normal < -3.0)
                        {
                            normal = -3.0;
                        }
                        if (t6 <= leftCount)
                        {
                            z[t6] = Dom - Math.Abs(normal) * Odl;
                        }
                        else
                        {
                            z[t6] = Dom + Math.Abs(normal) * Odp;
                        }
                        if (z[t6] < 1.0)
                        {
                            d[k] = 1.0;
                        }
                        else
                        {
                            d[k] = z[t6];
                        }
                        h[k] = sqr(d[k] / (al + be * d[k])) + 1.3 + ohd * normal;
                        if (h[k] < 2.0)
                        {
                            h[k] = 2.0;
                        }
                        ga[k] = gat;
                    }
                }
            }
        }
        /// <summary>
        /// Sums area·d²·h·coef over trees 1 to nn, using each tree's species from ga, and divides
        /// by aa to give Vq. Dx and Hx are stand values that several species equations use in place
        /// of the tree's own.
        /// </summary>
        private static void Miazszosc(int nn, double Dx, double Hx)
        {
            double area;
            double sum = 0.0;
            // Equals π/40000, which turns a diameter in centimetres into a circle area in square
            // metres.
            area = 7.853981633974483e-05;
            {
                double volume, form, coef;
                int t = 1;
                for (; t <= nn; t++)
                {
                    // Overwrites the shared gat, so after the call it holds the species of tree
                    // nn.
                    gat = ga[t];
                    // Default equations for codes the switch does not list; trees under 7 get a
                    // coefficient of 0 and so add no volume.
                    form = 1.0 / (1.0 + Math.Pow(d[t] / (1.2895 + 0.90645 * d[t]), 4.0));
                    if (d[t] < 7.0)
                    {
                        coef = 0.0;
                    }
                    else
                    {
                        coef = form * Math.Pow((d[t] - 6.0) / (0.2834 + 0.988 * (d[t] - 6.0)), 4.0);
                    }
                    // Exact code match; an unlisted code keeps the default form and coefficient
                    // computed above.
                    switch (gat)
                    {
                        case "SW":
                        case "ŚW":
                            form = 0.34 + 0.684 / Math.Sqrt(d[t]);
                            if (d[t] < 7.0)
                            {
                                coef = 0.0;
                            }
                            else
                            {
                                coef = form * (1.0 - 225.73 * Math.Pow(d[t] - 1.0, -3.2542));
                            }
                            break;
                        case "DB":
                        case "DB.C":
                        case "LP":
                        case "WZ":
                        case "JS":
                        case "JW":
                        case "KL":
                        case "JRZ":
                        case "WB":
                        case "CZR":
                        case "AK":
                            if (d[t] <= 3.0)
                            {
                                form = 0.55;
                            }
                            else
                            {
                                form = 0.5441 * Math.Pow(d[t], -0.0415);
                            }
                            if (d[t] <= 7.0)
                            {
                                coef = 0.0;
                            }
                            else
                            {
                                coef = form * Math.Pow((d[t] - 3.0) / (0.9549 + 0.9439 * (d[t] - 3.0)), 4.0);
                            }
                            break;
                        case "BK":
                        case "GB":
                            form = 0.5526 * Math.Pow(d[t], -0.0566);
                            if (d[t] < 7.0)
                            {
                                coef = 0.0;
                            }
                            else
                            {
                                coef = form * (1.1619 - 1.691 / (d[t] - 5.0));
                            }
                            break;
                        case "JD":
                            form = 0.4132 + 0.4779 / Math.Sqrt(Hx) + 0.4426 * Math.Pow(Hx, -1.6259) * (Dx - d[t]);
                            if (d[t] < 7.0)
                            {
                                coef = 0.0;
                            }
                            else
                            {
                                coef = form * (1.0 - 559.4519 * Math.Pow(d[t], -3.5946));
                            }
                            break;
                        case "DG":
                            form = (0.358 + 0.06 * (h[t] / d[t] - 0.9)) * Math.Pow(Hx / (Hx - 1.3), 3.8) - 160.0 / (Dx * sqr(Hx - 1.3));
                            if (d[t] < 7.0)
                            {
                                coef = 0.0;
                            }
                            else
                            {
                                coef = form;
                            }
                            break;
                        case "BRZ":
                            coef = 0.0;
                            if (d[t] >= 7.0)
                            {
                                form = 0.672075 - 0.0760945 * Math.Log(Dx) + (1.30674 - 0.14166 * Dx) * (1.0 / Dx - 1.0 / d[t]);
                                coef = form * (1.0178 - 141.238 / Math.Pow(Dx, 2.8));
                            }
                            break;
                        case "BRZM":
                            coef = 0.0;
                            if (d[t] >= 7.0)
                            {
                                form = 0.73475 - 0.0864675 * Math.Log(Dx) + (1.30674 - 0.14166 * Dx) * (1.0 / Dx - 1.0 / d[t]);
                                coef = form * (1.0 / (0.9387 + 94.8477 / Math.Pow(Dx, 2.5)));
                            }
                            break;
                        case "OL":
                        case "OL.S":
                            coef = 0.0;
                            form = 0.5751 * Math.Pow(Dx, -0.0607) + (13.0894 - 0.7709 * Dx) * (1.0 / sqr(Dx) - 1.0 / sqr(d[t]));
                            if (d[t] >= 7.0)
                            {
                                coef = form * (1.0207 - 16.6131 / sqr(d[t]));
                            }
                            break;
                        case "OS":
                            if (d[t] < 7.0)
                            {
                                coef = 0.0;
                            }
                            else if ((d[t] <= 70.0) && (d[t] >= 7.0))
                            {
                                // Dividing by area·d²·h means the common multiplication below
                                // yields this exponential volume equation itself; trees above 70
                                // use a fixed coefficient of 0.4295.
                                coef = Math.Exp(-11.2439 - 0.4673 * d[t] - 0.00081467 * sqr(d[t])) * Math.Pow(d[t], 3.437 + 0.10587 * d[t]) * Math.Pow(h[t], 1.01833) / (area * d[t] * d[t] * h[t]);
                            }
                            else
                            {
                                coef = 0.4295;
                            }
                            break;
                        case "MD":
                            coef = 0.0;
                            form = 0.355 + 0.6 * Math.Pow(Dx, -0.5);
                            if (d[t] >= 7.0)
                            {
                                coef = form * (1.0 - 225.0 * Math.Pow(d[t] - 1.0, -3.25));
                            }
                            break;
                    }
                    volume = area * d[t] * d[t] * h[t] * coef;
                    sum += volume;
                }
            }
            // Scales the sample up: Rozklad drew aa·N1 trees, so dividing by aa estimates volume
            // for N1 trees. For example, aa = 0.02 and a sample sum of 3.0 give 150.
            Vq = sum / aa;
        }

        /// <summary>
        /// Maps an age to a class from 5 to 10: below 40 gives 5, 40–45 gives 6, 46–52 gives 7,
        /// 53–60 gives 8, 61–69 gives 9, and 70 or more gives 10. For example, wi = 50 gives 7.
        /// </summary>
        private static int Ok(int wi)
        {
            int result = 10;
            if (wi < 70)
            {
                result = 9;
            }
            if (wi < 61)
            {
                result = 8;
            }
            if (wi < 53)
            {
                result = 7;
            }
            if (wi < 46)
            {
                result = 6;
            }
            if (wi < 40)
            {
                result = 5;
            }
            return result;
        }

        /// <summary>
        /// Volume of one tree from diameter d and height h for group strGrGat, with strTS choosing
        /// between two BK equations. meanD and meanH equal d and h, so every (meanD − d) term is
        /// zero and the stand means become the tree's own values. Any other group, or d ≤ 0,
        /// returns 0.
        /// </summary>
        private static double fVq(double d, double h, String strGrGat, String strTS)
        {
            double formFactor, factor, correction, intercept, slope, volume;
            bool siteMatch;
            double meanD = d;
            double meanH = h;
            formFactor = 0.0;
            correction = 0.0;
            // True when the site code is one of the listed codes; only the BK equations use it.
            siteMatch = (strTS == "BWG" || strTS == "LŁG" || strTS == "BGB" || strTS == "BGŚW" || strTS == "BGW" || strTS == "BMGB" || strTS == "BMGŚW" || strTS == "BMGW" || strTS == "LGŚW" || strTS == "LGW" || strTS == "LMGŚW" || strTS == "LMGW" || strTS == "OLJG");
            String species = strGrGat;
            if (d > 0.0)
            {
                double baseForm;
                switch (species)
                {
                    case "SO":
                        formFactor = 1.0 / (1.0 + Math.Pow(d / (1.2895 + 0.90645 * d), 4.0));
                        correction = Math.Pow((d - 6.0) / (0.2834 + 0.988 * (d - 6.0)), 4.0);
                        break;
                    case "ŚW":
                    case "SW":
                        if (d != 0.0)
                        {
                            formFactor = 0.34 + 0.684 / Math.Sqrt(d);
                            correction = 1.0 - 225.73 * Math.Pow(d - 1.0, -3.2542);
                        }
                        break;
                    case "JD":
                        formFactor = 0.4132 + 0.4779 / Math.Sqrt(meanH) + 0.4426 * Math.Pow(meanH, -1.6259) * (meanD - d);
                        correction = 1.0 - 559.4519 * Math.Pow(d, -3.5946);
                        break;
                    case "DB":
                        formFactor = 0.5441 * Math.Pow(d, -0.0415);
                        correction = Math.Pow((d - 3.0) / (0.9549 + 0.9439 * (d - 3.0)), 4.0);
                        break;
                    case "BK":
                        if (siteMatch)
                        {
                            formFactor = 0.5526 * Math.Pow(meanD, -0.0566) - (0.0001 - 1.6317 / Math.Pow(meanD, 2.0)) * (meanD - d);
                            correction = 1.2224 - 3.9316 / d;
                        }
                        else
                        {
                            formFactor = 0.46 * Math.Pow(meanD, -0.008) + (0.0059 - 0.0001 * meanD) * (meanD - d);
                            correction = 1.1168 - 48.115 / Math.Pow(d, 2.0);
                        }
                        break;
                    case "BRZ":
                        baseForm = 0.669802 - 0.07496122 * Math.Log(d);
                        formFactor = baseForm - (Math.Pow(1.17477 + 0.0008625 * Math.Pow(meanD, 2.0), 2.0) - 1.3) * (1.0 / meanD - 1.0 / d);
                        correction = 1.03242 - 50.051 / Math.Pow(d, 2.3);
                        break;
                    case "OL":
                        formFactor = 0.5755 * Math.Pow(meanD, -0.0609) - (0.0001 - 0.4561 / Math.Pow(meanD, 2.0)) * (meanD - d);
                        correction = 1.0207 - 16.613 / Math.Pow(d, 2.0);
                        break;
                    case "DG":
                        formFactor = (0.358 + 0.06 * (h / d - 0.9)) * Math.Pow(meanH / (meanH - 1.3), 3.8) - 160.0 / (meanD * Math.Pow(meanH - 1.3, 2.0));
                        correction = 1.0;
                        break;
                }
            }
            else
            {
                formFactor = 0.0;
                correction = 0.0;
            }
            // Groups in the first switch get volume = π/40000·d²·h·formFactor·correction; unlisted
            // groups keep formFactor 0 and so get 0.
            factor = formFactor * correction;
            volume = 7.853981633974483e-05 * Math.Pow(d, 2.0) * h * factor;
            // MD, OS, GB, TP and LP replace that result with direct equations: MD uses a power of
            // h, and the others are linear in h.
            if (d > 0d)
            {
                switch (species)
                {
                    case "MD":
                        intercept = -0.00202663 + 0.000351243 * d;
                        slope = 1.10305 + 0.0938913 * Math.Log(d);
                        volume = intercept * Math.Pow(h, slope);
                        break;
                    case "OS":
                        slope = 5.29644e-05 * Math.Pow(d, 1.88236);
                        // Up to 40 the OS equation is purely proportional to height; beyond that
                        // an intercept growing with √d is added.
                        if (d <= 40.0)
                        {
                            intercept = 0.0;
                        }
                        else
                        {
                            intercept = -0.729897 + 0.115514 * Math.Sqrt(d);
                        }
                        volume = intercept + slope * h;
                        break;
                    // Piecewise in d with breaks at 45 and 51. For example, d = 30 and h = 25 give
                    // slope (−0.016008 + 0.20472)² ≈ 0.03561 and volume ≈ 0.890.
                    case "GB":
                        if (d <= 45.0)
                        {
                            intercept = 0.0;
                            slope = Math.Pow(-0.016008 + 0.006824 * d, 2.0);
                        }
                        else if (d <= 51.0)
                        {
                            intercept = -1.47263 + 0.030648 * d;
                            slope = -0.033182 + 0.002765 * d;
                        }
                        else
                        {
                            intercept = -4.10794 + 0.082111 * d;
                            slope = 0.068102 + 0.000784 * d;
                        }
                        volume = intercept + slope * h;
                        break;
                    case "TP":
                        intercept = Math.Pow(-0.123182 + 0.00917243 * d, 2.0);
                        slope = 4.39076e-05 * Math.Pow(d, 1.8962);
                        volume = intercept + slope * h;
                        break;
                    case "LP":
                        slope = 5.45466e-05 * Math.Pow(d, 1.85815);
                        // Up to 35 the LP equation has no intercept; above it, the squared
                        // intercept term is added.
                        if (d <= 35.0)
                        {
                            intercept = 0.0;
                        }
                        else
                        {
                            intercept = Math.Pow(-0.532622 + 0.0163865 * d, 2.0);
                        }
                        volume = intercept + slope * h;
                        break;
                }
            }
            else
            {
                volume = 0.0;
            }
            return volume;
        }

    }
}
